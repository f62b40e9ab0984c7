/*
 * Timer dialog over a DateTimeTileViewModel. OK and Remove both return true and differ only in
 * UseTimer, which DateTimeTile's CheckActivateTimer reads to show and start the timer or to hide
 * it.
 */
using RalleTo.DateTime.VM;
using System;
using System.Windows;

namespace RalleTo.DateTime.Windows
{
    /// <summary>
    /// TimerSettingWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class TimerSettingWindow : Window
    {
        public TimerSettingWindow()
        {
            InitializeComponent();
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            var vm = DataContext as DateTimeTileViewModel;
            vm.UseTimer = true;

            DialogResult = true;
            Close();
        }

        private void RemoveButton_Click(object sender, RoutedEventArgs e)
        {
            var vm = DataContext as DateTimeTileViewModel;
            // The timer settings stay in the model; only UseTimer turns off, so the tile stops
            // counting.
            vm.UseTimer = false;

            DialogResult = true;
            Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Returning false makes DateTimeTile keep its current model.
            DialogResult = false;
            Close();
        }
    }
}
