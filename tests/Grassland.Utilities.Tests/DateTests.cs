/*
 * Checks the date helpers: the start of the week, month and year for a given moment; the week,
 * month, day and year filter lists built from today; and the relative-time text. Each filter is a
 * tuple of a label, an inclusive start and an exclusive end, and each list runs newest first.
 * Because the first day of the week and the week number depend on the culture, the constructor
 * sets a fixed culture on the thread.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using Grassland.Utilities;
using Xunit;

namespace Grassland.Utilities.Tests
{
    public class DateTests
    {
        public DateTests()
        {
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US"); // weeks start on Sunday
        }

        [Fact]
        public void WeekAndMonthStartsDropTheTimeOfDay()
        {
            var wednesday = new DateTime(2021, 3, 10, 15, 30, 0);
            // A Wednesday afternoon steps back three days to Sunday at midnight; all three results
            // drop the time of day.
            Assert.Equal(new DateTime(2021, 3, 7), wednesday.GetFirstDayOfWeek());
            Assert.Equal(new DateTime(2021, 3, 1), wednesday.GetFirstDayOfMonth());
            Assert.Equal(new DateTime(2021, 1, 1), wednesday.GetFirstDayOfYear());
        }

        [Fact]
        public void WeekFiltersAreThreeBackToBackWeeksEndingWithTheCurrentOne()
        {
            var weeks = DateTimeFilterHelper.GetWeekFilters();
            Assert.Equal(3, weeks.Count);
            Assert.Equal(DayOfWeek.Sunday, weeks[0].Item2.DayOfWeek);
            // Subtracting one tick makes the end exclusive: today lies between Item2 and just
            // before Item3.
            Assert.InRange(DateTime.Today, weeks[0].Item2, weeks[0].Item3.AddTicks(-1));
            Assert.All(weeks, w => Assert.Equal(7, (w.Item3 - w.Item2).TotalDays));
            // Each older week ends exactly where the newer one starts, so the three weeks leave no
            // gap or overlap.
            Assert.Equal(weeks[1].Item3, weeks[0].Item2);
            Assert.Equal(weeks[2].Item3, weeks[1].Item2);
            Assert.StartsWith("Current Week (Week " + weeks[0].Item2.GetWeekNumber() + ")", weeks[0].Item1);
        }

        [Fact]
        public void MonthFiltersStepBackWholeMonthsFromTheFirst()
        {
            var months = DateTimeFilterHelper.GetMonthFilters();
            var first = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
            // The starts are the first of this month and of the two months before it; each end is
            // its start plus one month.
            Assert.Equal(new[] { first, first.AddMonths(-1), first.AddMonths(-2) }, months.Select(m => m.Item2));
            Assert.Equal(new[] { first.AddMonths(1), first, first.AddMonths(-1) }, months.Select(m => m.Item3));
            Assert.Equal(string.Format("Current Month ({0:MMMM})", first), months[0].Item1);
        }

        [Fact]
        public void DayAndYearFiltersCoverTodayBackwards()
        {
            var days = DateTimeFilterHelper.GetDayFilters();
            Assert.Equal(new[] { DateTime.Today, DateTime.Today.AddDays(-1), DateTime.Today.AddDays(-2) }, days.Select(d => d.Item2));
            Assert.All(days, d => Assert.Equal(d.Item2.AddDays(1), d.Item3));

            var years = DateTimeFilterHelper.GetYearFilters();
            var year = new DateTime(DateTime.Today.Year, 1, 1);
            // Only two years are listed: this year and the one before.
            Assert.Equal(new[] { year, year.AddYears(-1) }, years.Select(y => y.Item2));
            Assert.Equal(new[] { year.AddYears(1), year }, years.Select(y => y.Item3));
        }

        /// <summary>
        /// Each case reads a moment that many seconds back: 90 seconds still reads "a minute ago",
        /// 30 hours reads "yesterday", 75 days reads 2 months and 800 days reads 2 years.
        /// </summary>
        [Theory]
        [InlineData(30, "30 seconds ago")]
        [InlineData(90, "a minute ago")]
        [InlineData(10 * 60, "10 minutes ago")]
        [InlineData(60 * 60, "an hour ago")]
        [InlineData(5 * 3600, "5 hours ago")]
        [InlineData(30 * 3600, "yesterday")]
        [InlineData(5 * 86400, "5 days ago")]
        [InlineData(75 * 86400, "2 months ago")]
        [InlineData(800 * 86400, "2 years ago")]
        public void RelativeTimeReadsTheDistanceBack(int secondsAgo, string expected)
        {
            Assert.Equal(expected, RelativeTimeHelper.Convert(DateTime.Now.AddSeconds(-secondsAgo)));
        }
    }
}
