/*
 * Reads the current local hour on a 12-hour or 24-hour scale, and the am/pm half of the day, for
 * comparison against a stored alarm time.
 */
using System;

namespace Alarm
{
    public class TimeDate
    {
        public TimeDate()
        {
        }
        public class Time
        {
            static public string TimeAP()
            {
                if (DateTime.Now.Hour < 12)
                {
                    return "am";
                }
                return "pm";
            }
            /// <summary>
            /// In "12" format, hour 0 gives |0-12| = 12 and 15 gives 3, while 12 stays 12; any
            /// other format returns the hour from 0 to 23.
            /// </summary>
            static public int Hour(string format)
            {
                DateTime d = DateTime.Now;
                if (format == "12")
                {
                    if (d.Hour > 12 || d.Hour == 0)
                    {
                        return Math.Abs(d.Hour - 12);
                    }
                    else
                    {
                        return d.Hour;
                    }
                }
                return d.Hour;
            }
        }
    }
}
