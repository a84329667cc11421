/*
 * Turns a date into an English phrase relative to the current local time. It measures the tick gap
 * to DateTime.Now and picks the first bucket whose upper bound in seconds is above that gap, so
 * the order of the checks matters.
 */
using System;

namespace Grassland.Utilities
{
    public static class RelativeTimeHelper
    {
        public static string Convert(DateTime inputDate)
        {
            // distance in number of seconds
            TimeSpan delta = new TimeSpan(DateTime.Now.Ticks - inputDate.Ticks);
            double seconds = delta.TotalSeconds;
            if (seconds < 0d)
            {
                // Any date after the current moment lands here.
                return "not yet";
            }
            else if (seconds < 60d)
            {
                // Seconds is the whole-second part of the gap, so 59.9 seconds gives "59 seconds
                // ago".
                return delta.Seconds == 1 ? "one second ago" : delta.Seconds + " seconds ago";
            }
            else if (seconds < 120d)
            {
                return "a minute ago";
            }
            else if (seconds < 2700d) // 45 * 60
            {
                // Gaps from 120 to 2699 seconds give 2 to 44 minutes.
                return delta.Minutes + " minutes ago";
            }
            else if (seconds < 5400d) // 90 * 60
            {
                return "an hour ago";
            }
            else if (seconds < 86400d) // 24 * 60 * 60
            {

                // For example, 7200 seconds gives "2 hours ago".
                return delta.Hours + " hours ago";
            }
            else if (seconds < 172800d) // 48 * 60 * 60
            {
                return "yesterday";
            }
            else if (seconds < 2592000d) // 30 * 24 * 60 * 60
            {
                return delta.Days + " days ago";
            }
            else
            {
                if (seconds < 31104000d) // 12 * 30 * 24 * 60 * 60
                {
                    // Months are counted as 30 days, so 45 days gives 1, shown as "one month ago".
                    int months = (int)Math.Floor((double)delta.Days / 30);
                    return months <= 1 ? "one month ago" : months + " months ago";
                }
                else
                {
                    // Years are counted as 365 days. Gaps of 360 to 364 days floor to 0, which the
                    // <= 1 check still shows as "one year ago".
                    int years = (int)Math.Floor((double)delta.Days / 365);
                    return years <= 1 ? "one year ago" : years + " years ago";
                }
            }
        }
    }
}
