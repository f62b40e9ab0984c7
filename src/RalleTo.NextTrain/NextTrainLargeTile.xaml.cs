/*
 * Shows the next departures in a wide tile. A one-second timer asks the bound view model to
 * refresh. The settings button edits the tile's timetable text in a modal dialog and writes the
 * text back only when the dialog returns true.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using RalleTo.NextTrain.Windows;
using RalleTo.NextTrain.VM;
using RalleTo.NextTrain.Utils;

namespace RalleTo.NextTrain
{
	public partial class NextTrainLargeTile : UserControl
	{

		public AbstractNextTrainProvider Provider
		{
			get;
			set;
		}

		DispatcherTimer timer;

		public NextTrainLargeTile()
		{
			InitializeComponent();

			timer = new DispatcherTimer
			{
				Interval = new TimeSpan(0, 0, 0, 0, 1000),
			};
			timer.Tick += Timer_Tick;
			timer.Start();
			// A closed tile stops ticking.
			Unloaded += (sender, e) => timer.Stop();
		}

		private void Timer_Tick(object sender, EventArgs e)
		{
			// Ticks come every second, but only a tick that lands in second zero refreshes, which
			// gives roughly one check per minute.
			if (DateTime.Now.Second == 0)
			{
				// 毎分00秒に実行する
				var other = DataContext as NextTrainTileViewModel;

				if (other != null)
					other.UpdateCurrentTimeTable(DateTime.Now, false);
			}
		}

		private void SettingsButton_Click(object sender, RoutedEventArgs e)
		{
			var vm = DataContext as NextTrainTileViewModel;
			var win = new TblSettingsWindow()
			{
				DataContext = new TblSettingsWindowViewModel
				{
					TblString = vm.TblDataString,
				}
			};

			var result = win.ShowDialog();
			if (result.HasValue && result.Value)
			{
				var wndVM = win.DataContext as TblSettingsWindowViewModel;
				// Assigning the text makes the view model's setter reparse it and redraw the
				// departures.
				vm.TblDataString = wndVM.TblString;
			}
		}
	}
}
