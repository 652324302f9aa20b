/*
 * Checks that DatePattern.GetDate turns "{date:...}" tokens into Date values, and that malformed
 * tokens raise ArgumentException. A token is a base such as today, currentMonth, yesterday or
 * tomorrow, followed by colon-separated shifts. Expected values come from DateTime.Now or
 * DateTime.Today, which are read apart from each GetDate call, so the one-time setup waits out the
 * last seconds before midnight to keep all reads on one calendar day. Private helpers compare
 * calendar fields and measure spans through single TimeSpan components, and Date.IsMinDate and
 * IsMaxDate are checked per DatePatternType.
 */
using System;
using System.Threading;
using NUnit.Framework;

namespace LorvoNo.Infrastructure.Utils.Tests
{
    /// <summary>
    /// Date and pattern unit tests.
    /// </summary>
    [TestFixture]
    public class DateAndPatternTest
    {
        /// <summary>
        /// Tests initialization.
        /// </summary>
        [OneTimeSetUp]
        public void Init()
        {
            DateTime now = DateTime.Now;

            // From 23:59:53 on, sleeping 10 seconds moves the fixture past midnight, e.g. from
            // 23:59:55 to 00:00:05, so the date cannot change between an expected value and a
            // resolved one.
            if (now.Hour == 23 &&
                now.Minute == 59 &&
                now.Second > 52)
            {
                Thread.Sleep(10000);
            }        
        }

        #region Test cases

        /// <summary>
        /// Tests simple predefined dates.
        /// </summary>
        [Test]
        public void TestSimplePredefinedDates()
        {
            // The string given to GetDate, not the constructor's, is what gets resolved: a
            // startOfCurrentYear pattern must still give today's date for "{date:today}".
            DatePattern pattern = new DatePattern("{date:startOfCurrentYear}");
            Date date;

            DateTime now = DateTime.Now;
            
            date = pattern.GetDate("{date:today}");
            TestToday(date);
            TestNow(now, date);

            // currentMonth keeps the time of day, unlike today, yet falls on the current calendar
            // day.
            date = pattern.GetDate("{date:currentMonth}");
            TestNow(date);
            TestNow(now, date);

            pattern = new DatePattern("{date:yesterday}");

            date = pattern.GetDate("{date:currentMonth}");
            TestNow(date);

            date = pattern.GetDate("{date:today}");
            TestToday(date);
        }

        /// <summary>
        /// Testst now with shift.
        /// </summary>
        [Test]
        public void TestNowWithShift()
        {
            DatePattern pattern = new DatePattern("{date:today}");

            // Each call reads the clock on its own, so a 10-second shift can show as 9 or 11 once
            // cut to whole seconds; hence the open ranges 8 to 12, and 18 to 22 for the span
            // between before and after.
            Date now = pattern.GetDate("{date:currentMonth}");
            Date before = pattern.GetDate("{date:currentMonth:-10s}");
            Date after = pattern.GetDate("{date:currentMonth:+10s}");

            TestNow(now, before, after);
            TestRange(SecondDiff(now, after), 8, 12);
            TestRange(SecondDiff(before, now), 8, 12);
            TestRange(SecondDiff(before, after), 18, 22);

            now = pattern.GetDate("{date:currentMonth}");
            before = pattern.GetDate("{date:currentMonth:-10h}");
            after = pattern.GetDate("{date:currentMonth:+10h}");

            TestNow(now, before, after);
            TestRange(HourDiff(now, after), 8, 12);
            TestRange(HourDiff(before, now), 8, 12);
            TestRange(HourDiff(before, after), 18, 22);

            now = pattern.GetDate("{date:currentMonth}");
            before = pattern.GetDate("{date:currentMonth:-10d}");
            after = pattern.GetDate("{date:currentMonth:+10d}");
            
            TestNow(now, before, after);
            Assert.AreEqual(10, DayDiff(now, after));
            Assert.AreEqual(10, DayDiff(before, now));
            Assert.AreEqual(20, DayDiff(before, after));
        }

        /// <summary>
        /// Tests today with shift.
        /// </summary>
        [Test]
        public void TestTodayWithShift()
        {
            DatePattern pattern = new DatePattern("{date:today}");

            Date today = pattern.GetDate("{date:today}");
            // yesterday plus -39d is 40 days back and tomorrow plus +39d is 40 ahead, 80 apart;
            // all three are truncated to midnight, so the whole-day counts are exact.
            Date before = pattern.GetDate("{date:yesterday:-39d}");
            Date after = pattern.GetDate("{date:tomorrow:+39d}");

            TestToday(today, before, after);
            Assert.AreEqual(40, DayDiff(today, after));
            Assert.AreEqual(40, DayDiff(before, today));
            Assert.AreEqual(80, DayDiff(before, after));
        }

        /// <summary>
        /// Tests recursive shift.
        /// </summary>
        [Test]
        public void TestRecursiveShift()
        {
            DatePattern pattern = new DatePattern("{date:today}");

            // The expected value applies the shifts in token order: a year back, two days forward
            // (an unsigned amount counts as forward), then three months back; AddMonths clamps to
            // a shorter month's last day, so order can matter near month ends.
            DateTime referer = DateTime.Today;
            referer = referer.AddYears(-1);
            referer = referer.AddDays(2);
            Assert.AreEqual(referer.AddMonths(-3), pattern.GetDate("{date:today:-1y:2d:-3M}").ToDateTime());
            // fmd, lmd, fyd and lyd must match DateUtil's first and last day of the current month
            // and year.
            Assert.AreEqual(DateUtil.GetFirstDayOfMonth(DateTime.Today), pattern.GetDate("{date:today:fmd}").ToDateTime());
            Assert.AreEqual(DateUtil.GetLastDayOfMonth(DateTime.Today), pattern.GetDate("{date:today:lmd}").ToDateTime());
            Assert.AreEqual(DateUtil.GetFirstDayOfYear(DateTime.Today), pattern.GetDate("{date:today:fyd}").ToDateTime());
            Assert.AreEqual(DateUtil.GetLastDayOfYear(DateTime.Today), pattern.GetDate("{date:today:lyd}").ToDateTime());
        }

        /// <summary>
        /// Tests invalid shift type.
        /// </summary>
        [Test]
        public void TestInvalidShiftType()
        {
            DatePattern pattern = new DatePattern("{date:today}");
            // An unknown unit letter fails the whole token rather than being skipped.
            Assert.Throws<ArgumentException>(() => pattern.GetDate("{date:today:-9x}"));
        }

        /// <summary>
        /// Tests invalid shift operation.
        /// </summary>
        [Test]
        public void TestInvalidShiftOperation()
        {
            DatePattern pattern = new DatePattern("{date:today}");
            // "?" is neither sign, so it is rejected.
            Assert.Throws<ArgumentException>(() => pattern.GetDate("{date:today:?18m}"));
        }

        /// <summary>
        /// Tests invalid shift.
        /// </summary>
        [Test]
        public void TestInvalidShift()
        {
            DatePattern pattern = new DatePattern("{date:today}");
            // A sign with no amount or unit is rejected too.
            Assert.Throws<ArgumentException>(() => pattern.GetDate("{date:today:+}"));
        }

        /// <summary>
        /// Tests invalid date.
        /// </summary>
        [Test]
        public void TestInvalidDate()
        {
            DatePattern pattern = new DatePattern("{date:today}");
            // Base names must match in full; "to", a prefix of today, fails.
            Assert.Throws<ArgumentException>(() => pattern.GetDate("{date:to}"));
        }

        /// <summary>
        /// Tests date and DateTime.
        /// </summary>
        private static void TestNow(DateTime dateTime, Date date)
        {
            // Only calendar fields are compared; the time of day is ignored.
            Assert.AreEqual(dateTime.Year, date.Year);
            Assert.AreEqual(dateTime.Month, date.Month);
            Assert.AreEqual(dateTime.Day, date.Day);
        }

        /// <summary>
        /// Tests value lies strictly between min and max.
        /// </summary>
        private static void TestRange(int value, int min, int max)
        {
            // Both bounds are strict: 8 or 12 fail.
            Assert.Greater(value, min);
            Assert.Less(value, max);
        }

        /// <summary>
        /// Returns date difference in seconds.
        /// </summary>
        private static int SecondDiff(Date d1, Date d2)
        {
            DateTime t1 = d1.ToDateTime();
            DateTime t2 = d2.ToDateTime();
            // Seconds is the span's seconds component, from -59 to 59, not its total, so only
            // spans under a minute are measured right; 20 seconds is the largest used.
            return t2.Subtract(t1).Seconds;
        }

        /// <summary>
        /// Returns date difference in hours.
        /// </summary>
        private static int HourDiff(Date d1, Date d2)
        {
            DateTime t1 = d1.ToDateTime();
            DateTime t2 = d2.ToDateTime();
            // Hours is likewise a component from -23 to 23, enough for the 20-hour span.
            return t2.Subtract(t1).Hours;
        }

        /// <summary>
        /// Returns date difference in days.
        /// </summary>
        private static int DayDiff(Date d1, Date d2)
        {
            DateTime t1 = d1.ToDateTime();
            DateTime t2 = d2.ToDateTime();
            return t2.Subtract(t1).Days;
        }

        /// <summary>
        /// Tests dates were truncated.
        /// </summary>
        private static void TestToday(params Date[] dates)
        {
            // No field is negative, so a zero sum means the time is exactly midnight.
            foreach (Date d in dates)
                Assert.AreEqual(d.Hour + d.Minute + d.Second, 0);
        }

        /// <summary>
        /// Tets dates were not trancated.
        /// </summary>
        private static void TestNow(params Date[] dates)
        {
            foreach (Date d in dates)
                Assert.Greater(d.Hour + d.Minute + d.Second, 0);
        }

        #endregion Test cases
        
        #region Min, max dates

        /// <summary>
        /// Tests min and max dates.
        /// </summary>
        [Test]
        public void TestMinAndMaxDates()
        {
            // Date(1, 1, 1) counts as the minimum only for types that include the year; Day, Month
            // and MonthDay do not.
            Date minDate = new Date(1, 1, 1);

            Assert.IsTrue(minDate.IsMinDate(DatePatternType.Year));
            Assert.IsTrue(minDate.IsMinDate(DatePatternType.YearMonth));
            Assert.IsTrue(minDate.IsMinDate(DatePatternType.YearMonthDay));
            Assert.IsFalse(minDate.IsMinDate(DatePatternType.Day));
            Assert.IsFalse(minDate.IsMinDate(DatePatternType.Month));
            Assert.IsFalse(minDate.IsMinDate(DatePatternType.MonthDay));

            Date maxDate = new Date(9999, 12, 31);

            Assert.IsTrue(maxDate.IsMaxDate(DatePatternType.Year));
            Assert.IsTrue(maxDate.IsMaxDate(DatePatternType.YearMonth));
            Assert.IsTrue(maxDate.IsMaxDate(DatePatternType.YearMonthDay));
            Assert.IsFalse(maxDate.IsMaxDate(DatePatternType.Day));
            Assert.IsFalse(maxDate.IsMaxDate(DatePatternType.Month));
            Assert.IsFalse(maxDate.IsMaxDate(DatePatternType.MonthDay));

            Date d1 = new Date(2000, 1, 1);
            Date d2 = new Date(2000, 12, 31);
            Date d3 = Date.Today;
            Date d4 = Date.Now;

            // Each named DatePatternType is parsed back from its name, and no ordinary date, today
            // and now included, may be a min or max date for any of them.
            foreach (string name in Enum.GetNames(typeof(DatePatternType)))
            {
                DatePatternType type = (DatePatternType) Enum.Parse(typeof(DatePatternType), name);
                Assert.IsFalse(d1.IsMinDate(type));
                Assert.IsFalse(d1.IsMaxDate(type));
                Assert.IsFalse(d2.IsMinDate(type));
                Assert.IsFalse(d2.IsMaxDate(type));
                Assert.IsFalse(d3.IsMinDate(type));
                Assert.IsFalse(d3.IsMaxDate(type));
                Assert.IsFalse(d4.IsMinDate(type));
                Assert.IsFalse(d4.IsMaxDate(type));
            }
        }

        #endregion
    }
}
