/*
 * Code-behind for the calendar settings dialog. OK and Cancel report their choice through
 * DialogResult, and the weekday radio buttons write the checked day into the view model's current
 * holiday.
 */
using RalleTo.DateTime.VM;
using System;
using System.Windows;
using System.Windows.Controls;

namespace RalleTo.DateTime.Windows
{
    /// <summary>
    /// CalendarSettingsWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class CalendarSettingsWindow : Window
    {
        public CalendarSettingsWindow()
        {
            InitializeComponent();
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void optionWeekday_Checked(object sender, RoutedEventArgs e)
        {
            // The buttons are listed Sunday to Saturday so that each index equals its DayOfWeek
            // value. For example, optionWeekdayTue is at index 2, which casts to
            // DayOfWeek.Tuesday. A sender that is not in the list leaves Weekday unchanged.
            var optionWeekdays = new RadioButton[]
            {
                optionWeekdaySun, optionWeekdayMon, optionWeekdayTue, optionWeekdayWed, optionWeekdayThu, optionWeekdayFri, optionWeekdaySat,
            };

            var vm = DataContext as CalendarSettingsWindowViewModel;

            for (int i = 0; i < optionWeekdays.Length; i++)
            {
                if (sender.Equals(optionWeekdays[i]))
                {
                    vm.CurrentHoliday.Weekday = (DayOfWeek)i;
                }
            }
        }
    }
}
