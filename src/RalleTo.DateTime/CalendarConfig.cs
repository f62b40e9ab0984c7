/*
 * Holds the calendar tile's serializable settings, which are the format strings and cultures for
 * the month label and the day tooltips, plus a holiday list that the constructor starts empty.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RalleTo.DateTime
{
    [DataContract]
    public class CalendarConfig
    {
        [DataMember]
        public string MonthNameFormat { get; set; }
        [DataMember]
        public string MonthNameCulture { get; set; }
        [DataMember]
        public string DateFormat { get; set; }
        [DataMember]
        public string TodayCulture { get; set; }
        [DataMember]
        public List<HolidayInfo> Holidays { get; set; }
        public CalendarConfig()
        {
            Holidays = new List<HolidayInfo>();
        }
    }
}
