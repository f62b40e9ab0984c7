/*
 * Draws the current month into a grid of labels named day{row}{weekday}, with six rows and seven
 * columns and Sunday in column 0. A one-minute DispatcherTimer calls the drawing again, but it
 * only redraws once the date differs from currentDay, the last date drawn. Colors come from the
 * host's foreground color and from the holidays and formats in the owner's shared config. The
 * settings button replaces that config and forces a redraw. Init must run after Owner is set.
 */
using RalleTo.Controllers;
using RalleTo.DateTime.Utils;
using RalleTo.DateTime.VM;
using RalleTo.DateTime.Windows;
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace RalleTo.DateTime
{
    /// <summary>
    /// CalendarTile.xaml の相互作用ロジック
    /// </summary>
    public partial class CalendarTile : UserControl
    {
        public CalendarProvider Owner { get; set; }

        /// <summary>
        /// The timer ticks every minute, so a new day appears within about a minute of midnight.
        /// </summary>
        private DispatcherTimer timer;
        private System.DateTime currentDay;

        public CalendarTile()
        {
            InitializeComponent();
        }
        public void Init()
        {
            timer = new DispatcherTimer();
            timer.Interval = new TimeSpan(0, 0, 1, 0);
            timer.Tick += Timer_Tick;

            timer.Start();
            // A closed tile stops ticking.
            Unloaded += (sender, e) => timer.Stop();

            // MinValue never equals today, so the first date comparison always counts as a change.
            this.currentDay = System.DateTime.MinValue;
            UpdateCalendar(true);
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            UpdateCalendar(false);
        }

        /// <summary>
        /// When forceUpdate is true the date check is skipped, which Init and the settings dialog
        /// rely on to redraw immediately.
        /// </summary>
        private void UpdateCalendar(bool forceUpdate)
        {
            System.DateTime now = System.DateTime.Today;
            if(!forceUpdate)
            {
                if(this.currentDay == now)
                {
                    // 更新無し
                    return;
                }
            }


            var conf = this.Owner.GlobalConfig;

            var ForegroundColor = new SolidColorBrush(AppControllerProvider.Instance.Config.ForeGroundColor);
            var BackgroundColor = new SolidColorBrush(Colors.Transparent);

            // The weekday of the first day gives its column. For a month starting on Wednesday
            // (3), columns 0 to 2 of row 0 are blanked.
            System.DateTime firstDay = new System.DateTime(now.Year, now.Month, 1);

            // 月の名称
            this.lblMonthName.Foreground = ForegroundColor;
            this.lblMonthName.Content = CalendarUtil.Format(firstDay, conf.MonthNameFormat, conf.MonthNameCulture, CalendarProvider.DEFAULT_MONTH_FORMAT);


            // 月初の空白部
            for(int i=0; i < (int)firstDay.DayOfWeek;++i)
            {
                var label = this.FindName($"day0{i}") as Label;
                label.Content = "";
            }

            int lastDay = CalendarUtil.GetLastDayOfMonth(now);

            int weekday = (int)firstDay.DayOfWeek;
            int rowIndex = 0;

            for (int day = 1; day <= lastDay; ++day)
            {
                System.DateTime dt = new System.DateTime(now.Year, now.Month, day);

                var holidays = CalendarUtil.FindHoliday(dt, conf.Holidays);

                var label = this.FindName($"day{rowIndex}{weekday}") as Label;

                // 背景と文字色
                var fgColor = holidays.Length > 0
                    ? new SolidColorBrush(Colors.Red) 
                    : (0 < weekday && weekday < 6) 
                        ? ForegroundColor
                        : (weekday == 0)
                            ? new SolidColorBrush(Colors.Red)
                            : new SolidColorBrush(Colors.Blue);

                if (day == now.Day)
                {
                    // The R+G+B sum runs from 0 to 765, and 381 is about half. Pure red gives 255,
                    // so today's number is white on red, while a white foreground gives 765 and
                    // black text.
                    int lum = fgColor.Color.R + fgColor.Color.G + fgColor.Color.B;
                    label.Foreground = new SolidColorBrush(381 <= lum ? Colors.Black : Colors.White);
                    label.Background = fgColor;
                }
                else
                {
                    label.Foreground = fgColor;
                    label.Background = BackgroundColor;
                }
                // 日にち
                label.Content = $"{day}";

                // 祝日
                var tt = CalendarUtil.Format(dt, conf.DateFormat, conf.TodayCulture, CalendarProvider.DEFAULT_TODAY_FORMAT);

                var tooltipSb = new StringBuilder();
                if(!String.IsNullOrEmpty(tt))
                    tooltipSb.Append(tt);
                if(holidays.Length > 0)
                {
                    // This adds a blank line between the formatted date and the holiday names.
                    tooltipSb.Append("\n");
                    foreach(var holiday in holidays)
                    {
                        tooltipSb.Append("\n").Append(holiday.Name);
                    }
                }
                label.ToolTip = tooltipSb.ToString();

                // The column wraps after Saturday and moves to the next row.
                ++ weekday;
                if(weekday == 7)
                {
                    weekday = 0;
                    ++rowIndex;
                }
            }
            // Cells are cleared up to the end of row 5 so no day number from an earlier month
            // stays. For a 30-day month starting Saturday, day 30 lands in row 5 column 0, and
            // this loop blanks columns 1 to 6.
            while (rowIndex < 6)
            {
                var label = this.FindName($"day{rowIndex}{weekday}") as Label;
                label.Content = "";

                weekday++;
                if (weekday == 7)
                {
                    weekday = 0;
                    rowIndex++;
                }
            };

            // The date is recorded only after a full redraw, so later ticks that day return early.
            this.currentDay = now;
        }

        private void CalendarSettingsButton_Click(object sender, RoutedEventArgs e)
        {
            // Start calendar setting
            var vm = new CalendarSettingsWindowViewModel(Owner.GlobalConfig);
            var window = new CalendarSettingsWindow();
            window.DataContext = vm;

            var rt = window.ShowDialog();
            // ShowDialog returns a nullable bool, and only an explicit true applies the edited
            // config.
            if(rt != null && (bool)rt)
            {
                var w = window.DataContext as CalendarSettingsWindowViewModel;
                if(w != null)
                {
                    var conf = w.Config;
                    // This replaces the provider's shared config. Other open tiles pick it up only
                    // at their next redraw, and it is written to disk only when the provider
                    // session is saved.
                    this.Owner.GlobalConfig = conf;

                    UpdateCalendar(true);
                }
            }
        }
    }
}
