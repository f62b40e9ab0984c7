/*
 * A modal dialog whose OK button makes ShowDialog return true and whose Cancel button makes it
 * return false, which decides whether the tile keeps the edited timetable text.
 */
using System.Windows;
using System.Windows.Controls;

namespace RalleTo.NextTrain.Windows
{
	public partial class TblSettingsWindow : Window
	{
		public TblSettingsWindow()
		{
			InitializeComponent();
		}

		private void OkButton_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = true;
			this.Close();
		}

		private void CancelButton_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = false;
			this.Close();
		}
	}
}
