/*
 * Extension methods that find the week number and the first day of a date's week, month or year.
 * The week results depend on the current culture's first day of the week.
 */
using System;
using System.Globalization;

namespace Grassland.Utilities
{
    public static class DateUtility
    {
        public static int GetWeekNumber(this DateTime source)
        {
            // The FirstDay rule makes week 1 the week that contains 1 January, even if that week
            // is partial.
            return CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(
                source,
                CalendarWeekRule.FirstDay,
                CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek);
        }

        public static DateTime GetFirstDayOfWeek(this DateTime dayInWeek)
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            DayOfWeek firstDay = culture.DateTimeFormat.FirstDayOfWeek;
            // Dropping the time part first means the result is always at midnight.
            DateTime firstDayInWeek = dayInWeek.Date;
            // The loop steps back at most six days. For example, a Saturday with a Monday first
            // day needs five steps.
            while (firstDayInWeek.DayOfWeek != firstDay)
                firstDayInWeek = firstDayInWeek.AddDays(-1d);
            return firstDayInWeek;
        }

        public static DateTime GetFirstDayOfMonth(this DateTime dayInMonth)
        {
            return new DateTime(dayInMonth.Year, dayInMonth.Month, 1);
        }

        public static DateTime GetFirstDayOfYear(this DateTime dayInYear)
        {
            return new DateTime(dayInYear.Year, 1, 1);
        }
    }
}
