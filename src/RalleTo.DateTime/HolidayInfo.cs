/*
 * Describes one serializable holiday entry in the calendar config. CalendarUtil.FindHoliday
 * matches dates against a list of these, and the calendar tile shows each match's Name in that
 * day's tooltip.
 */
using System;
using System.Runtime.Serialization;

namespace RalleTo.DateTime
{
    [DataContract]
    public class HolidayInfo
    {
        [DataMember]
        public int Month { get; set; }
        [DataMember]
        public int Week { get; set; }
        [DataMember]
        public DayOfWeek Weekday { get; set; }
        [DataMember]
        public int Day { get; set; }
        [DataMember]
        public bool Transfer { get; set; }
        [DataMember]
        public string Name { get; set; }
    }
}
