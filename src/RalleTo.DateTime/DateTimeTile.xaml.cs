/*
 * Shows a clock tile with time, blinking colon, seconds, date and weekday, and runs an optional
 * countdown or reminder from the same one-second DispatcherTimer. Loaded supplies a default view
 * model when none is bound, then starts the timer; each tick redraws the clock and, while UseTimer
 * is set, steps the remaining time. The two buttons open dialogs, and their results are written
 * back to the view model. CheckActivateTimer must run whenever the timer settings change, because
 * it sets RemainTime and the label that UpdateTimer then counts down from.
 */
using RalleTo.Controllers;
using RalleTo.DateTime.Utils;
using RalleTo.DateTime.VM;
using RalleTo.DateTime.Windows;
using System;
using System.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace RalleTo.DateTime
{
    /// <summary>
    /// DateTimeTile.xaml の相互作用ロジック
    /// </summary>
    public partial class DateTimeTile : UserControl
    {
        /*
         * フォーマット参考
         * https://docs.microsoft.com/ja-jp/dotnet/api/system.datetime.tostring?view=net-5.0#system-datetime-tostring(system-string)
         */
        private DispatcherTimer timer;

        public DateTimeTile()
        {
            InitializeComponent();
            // A closed tile stops its clock, countdown and reminder; the timer is made in Loaded.
            Unloaded += (sender, e) => timer.Stop();
        }

        /// <summary>
        /// The default model has UseTimer false, so CheckActivateTimer only hides the timer label
        /// here; it may run before the DispatcherTimer exists because it does not touch it.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // DataContextはNULLの場合がある。
            if (DataContext == null) DataContext = new DateTimeTileViewModel()
            {
                UseTimer = false,
                UseTimerCountdown = true,
                UseTimerReminder = false,
                CountdownMinutes = true,
                CountdownSeconds = false,
                CountdownTime = 3,
                CountdownTimeText = "3",
                ReminderTime = System.DateTime.MinValue,
                ReminderTimeText = "00:00",
                RemainTime = default,
            };
            CheckActivateTimer(DataContext as DateTimeTileViewModel);

            // Ticks every 1000 ms, so countdown seconds are subtracted one per tick.
            timer = new()
            {
                Interval = new TimeSpan(0, 0, 0, 0, 1000) // Seconds
            };
            timer.Tick += Timer_Tick;
            timer.Start();
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            System.DateTime now = System.DateTime.Now;
            // Even seconds show the colon and odd seconds a space, so the separator blinks once a
            // second.
            bool colon = 0 == now.Second % 2;

            lblTime.Content = colon ? $"{now:HH:mm}" : $"{now:HH mm}";
            lblSecond.Content = colon ? $"{now::ss}" : $"{now: ss}";

            var vm = DataContext as DateTimeTileViewModel;
            try
            {
                // If CalendarUtil.Format throws, for example on a bad user-entered pattern, the
                // label falls back to the default format instead of failing the tick.
                lblDate.Content = CalendarUtil.Format(now, vm.DateFormat, vm.FormatCulture,
                    DateTimeProvider.DEFAULT_DATETIME_FORMAT);
            }
            catch (Exception)
            {
                lblDate.Content = now.ToString(DateTimeProvider.DEFAULT_DATETIME_FORMAT);
            }
            try
            {
                lblWeekday.Content = CalendarUtil.Format(now, vm.WeekdayFormat, vm.FormatCulture,
                    DateTimeProvider.DEFAULT_WEEKDAY_FORMAT);
            }
            catch (Exception)
            {
                lblWeekday.Content = now.ToString(DateTimeProvider.DEFAULT_WEEKDAY_FORMAT);
            }

            // タイマー
            if (vm != null && vm.UseTimer)
            {
                UpdateTimer(vm);
            }
        }

        private void TimerButton_Click(object sender, RoutedEventArgs e)
        {
            var timerSetting = new TimerSettingWindow();
            // The dialog edits the object returned by Clone, so Cancel leaves the bound model as
            // it was; only on OK does that object replace DataContext and have its remaining time
            // recomputed.
            timerSetting.DataContext = ((DateTimeTileViewModel)DataContext).Clone();
            if (timerSetting.ShowDialog() == true)
            {
                var vm = timerSetting.DataContext as DateTimeTileViewModel;
                DataContext = vm;
                CheckActivateTimer(vm);
            }
        }

        private void DateTimeFormatButton_Click(object sender, RoutedEventArgs e)
        {
            var vm = DataContext as DateTimeTileViewModel;
            // The formats go into a separate settings model and are copied back only when the
            // dialog returns true.
            var dateFormatSetting = new DateTimeSettingsWindow()
            {
                DataContext = new DateTimeSettingsWindowViewModel()
                {
                    DateFormat = vm.DateFormat,
                    WeekdayFormat = vm.WeekdayFormat,
                    FormatCulture = vm.FormatCulture,
                },
            };
            if (dateFormatSetting.ShowDialog() == true)
            {
                var formatSetting = dateFormatSetting.DataContext as DateTimeSettingsWindowViewModel;
                vm.DateFormat = formatSetting.DateFormat;
                vm.WeekdayFormat = formatSetting.WeekdayFormat;
                vm.FormatCulture = formatSetting.FormatCulture;
            }
        }

        private void CheckActivateTimer(DateTimeTileViewModel vm)
        {
            // Hidden rather than Collapsed, so the tile layout keeps the label's space when no
            // timer is set.
            lblTimerInfo.Visibility = vm.UseTimer ? Visibility.Visible : Visibility.Hidden;
            if (vm.UseTimer)
            {
                iconTimer.Content = new string(
                    vm.UseTimerCountdown ? new char[] { '\uEA8F' } : new char[] { '\uED5A' });

                vm.RemainTime = CalcRemainTime(vm);
                UpdateTimerLabel(vm);
            }
        }

        private void UpdateTimerLabel(DateTimeTileViewModel vm)
        {
            lblTimer.Content = vm.UseTimerCountdown ?
                FormatRemainTime(vm.RemainTime) : vm.ReminderTime.ToString("HH:mm");

            // Five seconds or fewer left turns the timer label and icon red; a reminder already
            // past gives a value of 0 or below, so it shows red as well.
            var foreground = new SolidColorBrush(5 < vm.RemainTime ?  
                AppControllerProvider.Instance.Config.ForeGroundColor : Colors.Red);
            lblTimer.Foreground = foreground;
            iconTimer.Foreground = foreground;
        }

        /// <summary>
        /// A countdown of 3 with CountdownMinutes gives 180 seconds, or 3 without it. For a
        /// reminder at 10:00:00 and now 09:59:30.4, the difference 29.6 truncates to 29 and adds 1,
        /// giving 30.
        /// </summary>
        private int CalcRemainTime(DateTimeTileViewModel vm)
        {
            return vm.UseTimerCountdown ? 
                vm.CountdownMinutes ? vm.CountdownTime * 60 : vm.CountdownTime
                : (int)(vm.ReminderTime - System.DateTime.Now).TotalSeconds + 1;
        }

        private void UpdateTimer(DateTimeTileViewModel vm)
        {
            // Once RemainTime reaches 0 this check fails on later ticks, so the sound plays once
            // and the label stops updating.
            if (0 < vm.RemainTime)
            {
                // A reminder is recomputed from the clock each tick rather than decremented, so it
                // does not drift from the real time; a late tick that passes the time gives 0.
                vm.RemainTime = vm.UseTimerCountdown ? vm.RemainTime - 1
                    : Math.Max(0, (int)(vm.ReminderTime - System.DateTime.Now).TotalSeconds + 1);
                
                UpdateTimerLabel(vm);

                if (vm.RemainTime == 0 && !string.IsNullOrEmpty(vm.SoundFilePath))
                {
                    try
                    {
                        // Errors from a missing or unreadable sound file are swallowed so the
                        // clock keeps ticking.
                        new SoundPlayer(vm.SoundFilePath).Play();
                    }
                    catch (Exception) { }
                }
            }
        }

        /// <summary>
        /// Shows total minutes and leftover seconds: 125 gives minute 5 and hour 2, so "02:05";
        /// 3600 gives "60:00".
        /// </summary>
        private string FormatRemainTime(int remainTime)
        {
            var minute = remainTime % 60;
            var hour = (remainTime - minute) / 60;

            return $"{hour.ToString("00")}:{minute.ToString("00")}";
        }
    }
}
