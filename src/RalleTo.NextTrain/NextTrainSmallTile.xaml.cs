/*
 * Shows the next departures in a square tile, using the same refresh and settings logic as the
 * wide tile. A one-second timer drives the view model's update, and a modal dialog edits the
 * timetable text.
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
	public partial class NextTrainSmallTile : UserControl
	{

		public AbstractNextTrainProvider Provider
		{
			get;
			set;
		}

		DispatcherTimer timer;

		public NextTrainSmallTile()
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
			// Only a tick in second zero calls the update. With false passed, the update still
			// returns early until the minute of the first shown train has passed.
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
				// The view model's setter reparses the accepted text, and the shown departures
				// follow from it.
				vm.TblDataString = wndVM.TblString;
			}
		}
	}
}
