/*
 * Holds one date-and-time tile's display settings, which are saved to its datetime.conf. All three
 * start null and are copied into the tile's view model as they are.
 */
using System;
using System.Runtime.Serialization;

namespace RalleTo.DateTime
{
    [DataContract]
    public class DateTimeConfig
    {
        [DataMember]
        public string DateFormat { get; set; }
        [DataMember]
        public string WeekdayFormat { get; set; }
        [DataMember]
        public string Culture { get; set; }

        public DateTimeConfig()
        {
            this.DateFormat = null;
            this.WeekdayFormat = null;
            this.Culture = null;
        }
    }
}
