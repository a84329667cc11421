/*
 * Builds ready-made date filters for the current and earlier days, weeks, months and years. Each
 * filter is a tuple of a display label, the start of the period, and the start of the following
 * period. Week, month and year starts and week numbers come from the DateUtility extension
 * methods, so weekday names, month names, week starts and week numbers all follow the current
 * culture. Each method reads DateTime.Today afresh, so calls made on either side of midnight can
 * return different ranges.
 */
using System;
using System.Collections.Generic;
using Grassland.Utilities;

namespace Grassland.Utilities
{
    public class DateTimeFilterHelper
    {
        public static List<Tuple<string, DateTime, DateTime>> GetDayFilters()
        {
            // Entries are added newest first: today, yesterday, then the day before. Each range
            // runs from midnight to the next midnight.
            List<Tuple<string, DateTime, DateTime>> result = new List<Tuple<string, DateTime, DateTime>>();
            var today = DateTime.Today;
            // The dddd format gives the culture's full weekday name, e.g. "Today (Wednesday)".
            result.Add(new Tuple<string, DateTime, DateTime>(
                String.Format("Today ({0:dddd})", today),
                today, today.AddDays(1d)));
            var yesterday = today.AddDays(-1d);
            result.Add(new Tuple<string, DateTime, DateTime>(
                String.Format("Yesterday ({0:dddd})", yesterday),
                yesterday, yesterday.AddDays(1d)));
            var previousDay = yesterday.AddDays(-1d);
            result.Add(new Tuple<string, DateTime, DateTime>(
                String.Format("Previous Day ({0:dddd})", previousDay),
                previousDay, previousDay.AddDays(1d)));
            return result;
        }

        public static List<Tuple<string, DateTime, DateTime>> GetWeekFilters()
        {
            List<Tuple<string, DateTime, DateTime>> result = new List<Tuple<string, DateTime, DateTime>>();
            // This walks back from today to the culture's first weekday. With Monday as the first
            // day and today a Thursday, the start is the Monday three days earlier and the end is
            // the following Monday.
            var firstDayOfCurrentWeek = DateTime.Today.GetFirstDayOfWeek();
            result.Add(new Tuple<string, DateTime, DateTime>(
                String.Format("Current Week (Week {0})", firstDayOfCurrentWeek.GetWeekNumber()),
                firstDayOfCurrentWeek, firstDayOfCurrentWeek.AddDays(7d)));
            // Seven days before a week start falls on the same weekday, so the week-start call
            // returns that date unchanged.
            var lastWeek = firstDayOfCurrentWeek.AddDays(-7d).GetFirstDayOfWeek();
            result.Add(new Tuple<string, DateTime, DateTime>(
                String.Format("Last Week (Week {0})", lastWeek.GetWeekNumber()),
                lastWeek, lastWeek.AddDays(7d)));
            // The label's week number comes from GetWeekNumber under the FirstDay rule, which
            // counts the week holding 1 January as week 1.
            var previousWeek = lastWeek.AddDays(-7d).GetFirstDayOfWeek();
            result.Add(new Tuple<string, DateTime, DateTime>(
                String.Format("Previous Week (Week {0})", previousWeek.GetWeekNumber()),
                previousWeek, previousWeek.AddDays(7d)));
            return result;
        }

        public static List<Tuple<string, DateTime, DateTime>> GetMonthFilters()
        {
            List<Tuple<string, DateTime, DateTime>> result = new List<Tuple<string, DateTime, DateTime>>();
            // Every range starts on day 1, so AddMonths never has to clamp the day. In March the
            // current range is 1 March to 1 April, and the last month is 1 February to 1 March.
            var firstDayOfCurrentMonth = DateTime.Today.GetFirstDayOfMonth();
            result.Add(new Tuple<string, DateTime, DateTime>(
                String.Format("Current Month ({0:MMMM})", firstDayOfCurrentMonth),
                firstDayOfCurrentMonth, firstDayOfCurrentMonth.AddMonths(1)));
            var lastMonth = firstDayOfCurrentMonth.AddMonths(-1);
            result.Add(new Tuple<string, DateTime, DateTime>(
                String.Format("Last Month ({0:MMMM})", lastMonth),
                lastMonth, lastMonth.AddMonths(1)));
            var previousMonth = lastMonth.AddMonths(-1);
            result.Add(new Tuple<string, DateTime, DateTime>(
                String.Format("Previous Month ({0:MMMM})", previousMonth),
                previousMonth, previousMonth.AddMonths(1)));
            return result;
        }

        public static List<Tuple<string, DateTime, DateTime>> GetYearFilters()
        {
            List<Tuple<string, DateTime, DateTime>> result = new List<Tuple<string, DateTime, DateTime>>();
            // Only two year filters are produced: the current year and the year before, each from
            // 1 January to the next 1 January.
            var firstDayOfCurrentYear = DateTime.Today.GetFirstDayOfYear();
            result.Add(new Tuple<string, DateTime, DateTime>(
                String.Format("Current Year ({0:yyyy})", firstDayOfCurrentYear),
                firstDayOfCurrentYear, firstDayOfCurrentYear.AddYears(1)));
            var lastYear = firstDayOfCurrentYear.AddYears(-1);
            result.Add(new Tuple<string, DateTime, DateTime>(
                String.Format("Last Year ({0:yyyy})", lastYear),
                lastYear, lastYear.AddYears(1)));
            return result;
        }
    }
}
