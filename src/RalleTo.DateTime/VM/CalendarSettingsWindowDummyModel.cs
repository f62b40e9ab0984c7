/*
 * Fills a CalendarSettingsWindowViewModel with fixed sample values: today and month-name formats
 * with null cultures, three named holidays in the list, and a current holiday on month 3, day 3,
 * with Transfer set.
 */
using System;

namespace RalleTo.DateTime.VM
{
    public class CalendarSettingsWindowDummyModel : CalendarSettingsWindowViewModel
    {
        public CalendarSettingsWindowDummyModel()
        {
            TodayFormat = "dddd, yyyy-MM-dd";
            TodayCulture = null;

            MonthNameFormat = "MMMM";
            MonthNameCulture = null;

            // These entries carry only a name; their other fields stay at their defaults.
            Holidays.Add(new HolidayInfo() { Name = "Holiday Sample 1" });
            Holidays.Add(new HolidayInfo() { Name = "Holiday Sample 2" });
            Holidays.Add(new HolidayInfo() { Name = "Holiday Sample 3" });
            CurrentHoliday = new HolidayInfo()
            {
                Month = 3,
                Day = 3,
                Name = "Holiday Sample",
                Transfer = true,
                Week = 0,
                Weekday = DayOfWeek.Sunday
            };
        }
    }
}
