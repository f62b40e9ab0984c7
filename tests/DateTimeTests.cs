/*
 * Checks the calendar code: holiday lookup by CalendarUtil.FindHoliday, first with the embedded
 * default holiday list and then with a hand-made list covering each rule kind. It also checks how
 * the settings view model adds, edits and removes holidays on its own working copy of the config.
 * It then checks the date-time tile view model's parsing of timer text and its Clone. The default
 * list is read straight from the assembly's embedded JSON resource. Names reduces each lookup to
 * an array of holiday names, so results compare as plain string arrays. Every test builds its own
 * data, so no state is shared between tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization.Json;
using RalleTo.DateTime;
using RalleTo.DateTime.Utils;
using RalleTo.DateTime.VM;
using Xunit;

namespace RalleToTests
{
    public class DateTimeTests
    {
        /// <summary>
        /// CalendarProvider implements ITileProvider, whose members name WPF types, so the provider
        /// cannot be loaded on Linux; its LoadGlobalConfig reads the embedded defaults this same way
        /// when no calendar.conf exists.
        /// </summary>
        private static CalendarConfig LoadDefaultHolidays()
        {
            // The resource name is matched exactly; if it does not match,
            // GetManifestResourceStream gives null and the read that follows fails.
            using (var stream = typeof(CalendarConfig).Assembly.GetManifestResourceStream("RalleTo.DateTime.Resources.DefaultHolidays.json"))
            {
                return new DataContractJsonSerializer(typeof(CalendarConfig)).ReadObject(stream) as CalendarConfig;
            }
        }

        /// <summary>
        /// The date is built at midnight from its parts, and the matching holidays are projected to
        /// their names in FindHoliday's order; an empty array means no holiday falls on that day.
        /// </summary>
        private static string[] Names(int year, int month, int day, List<HolidayInfo> holidays) =>
            CalendarUtil.FindHoliday(new System.DateTime(year, month, day), holidays).Select(h => h.Name).ToArray();

        [Fact]
        public void DefaultHolidaysAreFoundOnTheirDates()
        {
            var holidays = LoadDefaultHolidays().Holidays;

            Assert.Equal(new[] { "New Year's Day" }, Names(2026, 1, 1, holidays));
            Assert.Equal(new[] { "Coming of Age Day" }, Names(2026, 1, 12, holidays));     // the second Monday
            // 5 January 2026 is the first Monday of the month, so the second-Monday rule must not
            // match it.
            Assert.Empty(Names(2026, 1, 5, holidays));
            // 3 May 2026 is a Sunday; the expected array holds only this name, so no other default
            // holiday may fall on 4 May 2026.
            Assert.Equal(new[] { "Constitution Day" }, Names(2026, 5, 4, holidays));       // Sunday the 3rd carried over
        }

        [Fact]
        public void FindHolidayRules()
        {
            var holidays = new List<HolidayInfo>
            {
                new HolidayInfo { Name = "Fixed", Month = 3, Day = 20 },
                new HolidayInfo { Name = "Carried", Month = 5, Day = 3, Transfer = true },
                new HolidayInfo { Name = "MonthEnd", Month = 5, Day = 31, Transfer = true },
                new HolidayInfo { Name = "ThirdFriday", Month = 10, Week = 3, Weekday = DayOfWeek.Friday },
                new HolidayInfo { Name = "Payday", Month = 0, Day = 25 },
            };

            Assert.Equal(new[] { "Fixed" }, Names(2026, 3, 20, holidays));
            // 21 March 2027 is a Sunday and the day after the 20th; Fixed has no Transfer, so
            // nothing may match.
            Assert.Empty(Names(2027, 3, 21, holidays));
            Assert.Empty(Names(2026, 5, 3, holidays));                           // a Sunday: moves on
            Assert.Equal(new[] { "Carried" }, Names(2026, 5, 4, holidays));
            // May 2026 starts on a Friday, so the 31st is a Sunday and the carried holiday must
            // cross into June.
            Assert.Equal(new[] { "MonthEnd" }, Names(2026, 6, 1, holidays));       // Sunday the 31st, into Monday the 1st
            // October 2026 starts on a Thursday, so its Fridays are the 2nd, 9th and 16th; only
            // the 16th is the third one.
            Assert.Equal(new[] { "ThirdFriday" }, Names(2026, 10, 16, holidays));
            Assert.Empty(Names(2026, 10, 9, holidays));
            // Month 0 is the every-month form, the same value IsEveryMonth produces in the
            // settings test below.
            Assert.Equal(new[] { "Payday" }, Names(2026, 8, 25, holidays));
        }

        [Fact]
        public void SettingsAddEditAndRemoveHolidays()
        {
            var vm = new CalendarSettingsWindowViewModel(LoadDefaultHolidays());
            var count = vm.Holidays.Count;
            // Nothing is selected yet, so removal must be disabled.
            Assert.False(vm.RemoveHolidayCommand.CanExecute(null));

            vm.AddHolidayCommand.Execute(null);
            // A new holiday is appended and selected, so its index equals the count before the
            // add.
            Assert.Equal(count, vm.CurrentHolidayIndex);
            vm.CurrentHoliday.Name = "Founder's Day";
            vm.IsWeekdayHoliday = true;
            vm.CurrentHoliday.Week = 1;
            // The flags are indexed like DayOfWeek starting at Sunday, so the third flag is
            // Tuesday.
            vm.WeekdaySelected = new[] { false, false, true, false, false, false, false };
            vm.IsEveryMonth = true;

            var added = vm.Config.Holidays.Last();
            // Edits made through the view model must land in Config: Month 0 from IsEveryMonth,
            // Day 0 for a weekday rule, week 1, Tuesday.
            Assert.Equal(("Founder's Day", 0, 0, 1, DayOfWeek.Tuesday), (added.Name, added.Month, added.Day, added.Week, added.Weekday));

            vm.CurrentHolidayIndex = 0;
            Assert.True(vm.RemoveHolidayCommand.CanExecute(null));
            vm.RemoveHolidayCommand.Execute(null);
            // One holiday was added and one removed, so the count is back to the original.
            Assert.Equal(count, vm.Config.Holidays.Count);
            Assert.DoesNotContain("New Year's Day", vm.Config.Holidays.Select(h => h.Name));
            // Removing clears the selection, which also disables removal again.
            Assert.Null(vm.CurrentHoliday);
            Assert.False(vm.RemoveHolidayCommand.CanExecute(null));
        }

        [Fact]
        public void CancelledHolidayEditsLeaveTheConfigAsItWas()
        {
            var conf = LoadDefaultHolidays();
            var vm = new CalendarSettingsWindowViewModel(conf) { CurrentHolidayIndex = 0 };
            vm.CurrentHoliday.Day = 15;
            vm.CurrentHoliday.Name = "取消";

            // The config passed in keeps its values, so the view model edits a copy; discarding
            // vm.Config is what leaves the settings unchanged.
            Assert.Equal(("New Year's Day", 1), (conf.Holidays[0].Name, conf.Holidays[0].Day));
            Assert.Equal(("取消", 15), (vm.Config.Holidays[0].Name, vm.Config.Holidays[0].Day));
        }

        [Fact]
        public void TimerTextRulesAndCloneKeepsFormats()
        {
            var vm = new DateTimeTileViewModel { DateFormat = "yyyy/MM/dd", WeekdayFormat = "ddd", FormatCulture = "ja-JP" };

            // Valid text sets the number, and unparseable text gives 0.
            vm.CountdownTimeText = "90";
            Assert.Equal(90, vm.CountdownTime);
            vm.CountdownTimeText = "ninety";
            Assert.Equal(0, vm.CountdownTime);

            var past = System.DateTime.Now.AddMinutes(-2);
            // The time is given without zero padding and lies two minutes in the past.
            vm.ReminderTimeText = $"{past.Hour}:{past.Minute}";
            // The text is expected back normalised to HH:mm, and because the time has already
            // passed today, ReminderTime is expected on the next day.
            Assert.Equal(past.ToString("HH:mm"), vm.ReminderTimeText);
            Assert.Equal(past.Date.AddDays(1).AddHours(past.Hour).AddMinutes(past.Minute), vm.ReminderTime);
            // An impossible time keeps the typed text but leaves ReminderTime at its previous
            // value.
            vm.ReminderTimeText = "25:00";
            Assert.Equal("25:00", vm.ReminderTimeText);
            Assert.Equal(past.Date.AddDays(1).AddHours(past.Hour).AddMinutes(past.Minute), vm.ReminderTime);
            // Unparseable input gives DateTime.MinValue rather than throwing.
            Assert.Equal(System.DateTime.MinValue, TimeParserUtil.Parse("9-30"));

            // Clone must carry over the three format settings.
            var clone = vm.Clone();
            Assert.Equal(("yyyy/MM/dd", "ddd", "ja-JP"), (clone.DateFormat, clone.WeekdayFormat, clone.FormatCulture));
        }
    }
}
