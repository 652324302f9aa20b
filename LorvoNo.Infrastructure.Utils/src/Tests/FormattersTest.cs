using System;
using System.Data;
using NUnit.Framework;
using LorvoNo.Infrastructure.Utils.Context;
using LorvoNo.Infrastructure.Utils.Formatters;
using System.Globalization;

namespace LorvoNo.Infrastructure.Utils.Tests
{
    /// <summary>
    /// Every test here pins the exact output of FormatLibrary or a formatter class, so a change to
    /// any formatter's output has to change these expected strings too.
    /// </summary>
    [TestFixture]
    public class FormattersTest
    {
        [Test]
        public void TestSSNFormatter()
        {
            // A mask after '|' replaces the default "###-##-####"; each '#' takes the next digit.
            string expected = "(555)010-0123";
            string formatString = "{0:SSN|(###)###-####}";
            Assert.AreEqual(expected, FormatLibrary.Format(formatString, "5550100123"));
            expected = String.Empty;
            // DBNull and an empty string both format to an empty string rather than throwing. Most
            // formatters below check the same pair.
            Assert.AreEqual(expected, FormatLibrary.Format(formatString, DBNull.Value));
            expected = String.Empty;
            Assert.AreEqual(expected, FormatLibrary.Format(formatString, String.Empty));
        }
        [Test]
        public void TestSignFormatter()
        {
            string expected = "+";
            string formatString = "{0:sign}";
            Assert.AreEqual(expected, FormatLibrary.Format(formatString, 1.1));
            expected = "-";
            Assert.AreEqual(expected, FormatLibrary.Format(formatString, -1.1));
            expected = String.Empty;
            Assert.AreEqual(expected, FormatLibrary.Format(formatString, 0));
            expected = "(negative)";
            // The arguments after '|' replace the default texts in the order positive, negative,
            // zero.
            formatString = "{0:sign|(positive)|(negative)}";
            Assert.AreEqual(expected, FormatLibrary.Format(formatString, -1));
            expected = "";
            // An empty argument gives an empty text, not the default one.
            formatString = "{0:sign|(positive)|}";
            Assert.AreEqual(expected, FormatLibrary.Format(formatString, -1));
            expected = "(zero)";
            formatString = "{0:sign|(positive)|(negative)|(zero)}";
            // Zero takes the third argument here, while the default "{0:sign}" gives an empty
            // text for zero.
            Assert.AreEqual(expected, FormatLibrary.Format(formatString, 0));
            expected = String.Empty;
            formatString = "{0:sign}";
            Assert.AreEqual(expected, FormatLibrary.Format(formatString, DBNull.Value));
            expected = String.Empty;
            formatString = "{0:sign}";
            Assert.AreEqual(expected, FormatLibrary.Format(formatString, String.Empty));

        }
        [Test]
        public void TestCurrencyFormatter()
        {
            // CurrencyFormatter is called directly rather than through FormatLibrary. A "c" pattern
            // uses the ru-RU currency format with the symbol and group separator removed.
            Assert.AreEqual("1,10", CurrencyFormatter.Format("c", 1.1));
            Assert.AreEqual("-1,10", CurrencyFormatter.Format("c", -1.1));
            Assert.AreEqual("0,00", CurrencyFormatter.Format("c", 0));
            // Any other pattern falls back to Convert.ToString: text comes back unchanged.
            Assert.AreEqual("1.00 p.", CurrencyFormatter.Format("$ #0.00", "1.00 p."));
            Assert.AreEqual(String.Empty, CurrencyFormatter.Format("$ #0.00", null));
            Assert.AreEqual(String.Empty, CurrencyFormatter.Format("$ #0.00", DBNull.Value));
            Assert.AreEqual(String.Empty, CurrencyFormatter.Format("$ #0.00", String.Empty));
            // GetValue reads Format's text back with the same number format, whatever the current
            // culture.
            CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                Assert.AreEqual(-1234.5m, CurrencyFormatter.GetValue("c", CurrencyFormatter.Format("c", -1234.5m)));
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }
        [Test]
        public void TestBooleanFormatter()
        {
            // There is no boolean key: an unknown format on a value that is not IFormattable gives
            // the value's own text.
            string expected = "True";
            string formatString = "{0:Yes/No}";
            Assert.AreEqual(expected, FormatLibrary.Format(formatString, true));
            expected = "False";
            Assert.AreEqual(expected, FormatLibrary.Format(formatString, false));
            expected = String.Empty;
            Assert.AreEqual(expected, FormatLibrary.Format(formatString, DBNull.Value));
            // A null value gives an empty string under a standard format too.
            Assert.AreEqual(expected, FormatLibrary.Format("{0:N2}", (object)null));
            expected = String.Empty;
            Assert.AreEqual(expected, FormatLibrary.Format(formatString, String.Empty));
        }
        [Test]
        public void TestSpellingFormatter()
        {
            // The six asserts in this loop are identical and differ only in their message text.
            // Each one requires only that the spelled-out text is not the plain digit string, so
            // the exact wording is not checked. The loop makes 99,999 passes, which makes this
            // test slow.
            for (decimal i = 1; i < 100000; i++)
            {
                Assert.AreNotEqual(i.ToString(), FormatLibrary.Format("{0:spell}", i), "Спеллинг не отработал для число {0}, {1}", i, "начало диапазона");
                Assert.AreNotEqual(i.ToString(), FormatLibrary.Format("{0:spell}", i), "Спеллинг не отработал для число {0}, {1}", i, "конец диапазона");
                Assert.AreNotEqual(i.ToString(), FormatLibrary.Format("{0:spell}", i), "Спеллинг не отработал для число {0}, {1}", i, "первый десяток");
                Assert.AreNotEqual(i.ToString(), FormatLibrary.Format("{0:spell}", i), "Спеллинг не отработал для число {0}, {1}", i, "десятки");
                Assert.AreNotEqual(i.ToString(), FormatLibrary.Format("{0:spell}", i), "Спеллинг не отработал для число {0}, {1}", i, "сотни");
                Assert.AreNotEqual(i.ToString(), FormatLibrary.Format("{0:spell}", i), "Спеллинг не отработал для число {0}, {1}", i, "тысячи");
            }

            Random rnd = new Random();

            // The step is random, between 0.01 and 9.99, so each run checks different fractional
            // values in the 5000–7000 range and a failure may not repeat.
            for (decimal i = 5000; i < 7000; i+=rnd.Next(1,1000)/100m)
            {
                Assert.AreNotEqual(i.ToString(), FormatLibrary.Format("{0:spell}", i), "Спеллинг не отработал для число {0}, {1}", i, "десятки");
                Assert.AreNotEqual(i.ToString(), FormatLibrary.Format("{0:spell}", i), "Спеллинг не отработал для число {0}, {1}", i, "начало диапазона");
                Assert.AreNotEqual(i.ToString(), FormatLibrary.Format("{0:spell}", i), "Спеллинг не отработал для число {0}, {1}", i, "копейки");
                Assert.AreNotEqual(i.ToString(), FormatLibrary.Format("{0:spell}", i), "Спеллинг не отработал для число {0}, {1}", i, "копейки с единичкой в подходящем месте");
            }
        }
        [Test]
        public void TestDateFormatter()
        {
            string expected = "01.01.2000";

            // Text after '|' replaces the pattern. DateTime.MaxValue (year 9999) prints the default
            // text "01.01.2000" under every key tested.
            string formatString = @"{0:time|HH:mm}";

            Assert.AreEqual(expected, FormatLibrary.Format(formatString, DateTime.MaxValue));
            formatString = @"{0:date}";

            Assert.AreEqual(expected, FormatLibrary.Format(formatString, DateTime.MaxValue));

            DateTime dtWithoutTime = new DateTime(2005, 12, 14);

            // "date" prints the date alone as dd.MM.yyyy. This expected string is fixed, not built
            // from the current culture.
            expected = "14.12.2005";
            formatString = @"{0:date}";

            Assert.AreEqual(expected, FormatLibrary.Format(formatString, dtWithoutTime));

            // The expected value comes from the current culture's short date, so this check holds
            // under any culture.
            expected = string.Format("{0:d}", dtWithoutTime);

            formatString = @"{0:date|d}";

            Assert.AreEqual(expected, FormatLibrary.Format(formatString, dtWithoutTime));

            expected = String.Empty;

            formatString = @"{0:time|HH:mm}";

            Assert.AreEqual(expected, FormatLibrary.Format(formatString, DBNull.Value));
            formatString = @"{0:time|HH:mm}";

            Assert.AreEqual(expected, FormatLibrary.Format(formatString, String.Empty));

            expected = "01.01.2000";

            formatString = @"{0:dateTime|HH:mm}";

            Assert.AreEqual(expected, FormatLibrary.Format(formatString, DateTime.MaxValue));
            formatString = @"{0:dateTime}";

            Assert.AreEqual(expected, FormatLibrary.Format(formatString, DateTime.MaxValue));

            DateTime dtWithTime = new DateTime(2005, 12, 14, 12, 34, 56);

            // Plain "time" on a value with a time part prints HH:mm:ss, fixed regardless of
            // culture.
            expected = "12:34:56";
            formatString = @"{0:time}";

            Assert.AreEqual(expected, FormatLibrary.Format(formatString, dtWithTime));

            // A standard pattern after '|' is applied with the current culture, here short time "t".
            expected = string.Format("{0:t}", dtWithTime);

            formatString = @"{0:dateTime|t}";

            Assert.AreEqual(expected, FormatLibrary.Format(formatString, dtWithTime));

            expected = String.Empty;

            formatString = @"{0:date}";

            Assert.AreEqual(expected, FormatLibrary.Format(formatString, DBNull.Value));
            formatString = @"{0:date}";

            Assert.AreEqual(expected, FormatLibrary.Format(formatString, String.Empty));

            expected = "01.01.2000";

            formatString = @"{0:date|dd.MM.yy}";

            Assert.AreEqual(expected, FormatLibrary.Format(formatString, DateTime.MaxValue));
            formatString = @"{0:date}";

            Assert.AreEqual(expected, FormatLibrary.Format(formatString, DateTime.MaxValue));

            dtWithTime = new DateTime(2005, 12, 14, 12, 34, 56);

            // A yyyy-MM-dd HH:mm:ss pattern gives a sortable string that does not depend on culture.
            expected = "2005-12-14 12:34:56";
            formatString = @"{0:dateTime|yyyy-MM-dd HH:mm:ss}";

            Assert.AreEqual(expected, FormatLibrary.Format(formatString, dtWithTime));

            // "dateTime|g" gives the culture's general "g" format.
            expected = string.Format("{0:g}", dtWithTime);

            formatString = @"{0:dateTime|g}";

            Assert.AreEqual(expected, FormatLibrary.Format(formatString, dtWithTime));

            expected = String.Empty;

            formatString = @"{0:dateTime}";

            Assert.AreEqual(expected, FormatLibrary.Format(formatString, DBNull.Value));
            formatString = @"{0:dateTime}";

            Assert.AreEqual(expected, FormatLibrary.Format(formatString, String.Empty));
        }
        [Test]
        public void TestNameFormatProcessor()
        {
            DataRowView rowView = GetDataRowView();

            // There are three placeholders, each a column with an optional .NET pattern or
            // FormatLibrary key; the library is the provider, as ReportProcessor passes it.
            NameFormatProcessor processor = new NameFormatProcessor("{Id:000}-{Date:date}-{Str}");

            Assert.AreEqual(3, processor.NamesCount);
            Assert.AreEqual("001-02.06.2005-Param", processor.Format(FormatLibrary.Default, new DataRowContext(rowView)));
        }

        /// <summary>
        /// This builds a single row with Str = "Param", Id = 1 and Date = 2 June 2005.
        /// </summary>
        private static DataRowView GetDataRowView()
        {
            DataSet dataSet = new DataSet();

            DataTable dt = dataSet.Tables.Add("table");

            dt.Columns.Add("Str", typeof(string));
            dt.Columns.Add("Id", typeof(int));
            dt.Columns.Add("Date", typeof(DateTime));

            dt.Rows.Add("Param", 1, new DateTime(2005, 6, 2));
            return dt.DefaultView[0];
        }

        [Test]
        public void TestNameFormatProcessorPerfomance()
        {
            DataRowView rowView = GetDataRowView();

            NameFormatProcessor processor;

            PerfCounter p = new PerfCounter();

            int count = 1000;

            // The test runs once before timing starts, so first-call setup cost is not counted in
            // either measurement.
            TestNameFormatProcessor();

            p.Start();

            processor = new NameFormatProcessor("{Id:000}-{Date:date}-{Str}");

            Assert.AreEqual(3, processor.NamesCount);

            for (int i = 0; i < count; i++)
            {
                Assert.AreEqual("001-02.06.2005-Param", processor.Format(FormatLibrary.Default, new DataRowContext(rowView)));
            }
            p.Stop();

            TimeSpan reusedTime = p.GetResult();

            // The labels are swapped relative to the loops: "non cached" times one processor
            // reused 1000 times.
            Console.WriteLine("NameFormatProcessor non cached = " + reusedTime);


            p.Start();
            for (int i = 0; i < count; i++)
            {
                // This loop builds a new processor on every pass, so parsing the template is timed
                // too.
                processor = new NameFormatProcessor("{Id:000}-{Date:date}-{Str}");

                Assert.AreEqual(3, processor.NamesCount);
                Assert.AreEqual("001-02.06.2005-Param", processor.Format(FormatLibrary.Default, new DataRowContext(rowView)));
            }
            p.Stop();

            TimeSpan rebuiltTime = p.GetResult();

            Console.WriteLine("NameFormatProcessor cached = " + rebuiltTime);
            // The printed ratio is loop two's time over loop one's. Nothing is asserted on it, so
            // the test fails only on wrong output.
            Console.WriteLine("NameFormatProcessor time diff = " + (float)rebuiltTime.Ticks / (float)reusedTime.Ticks  );

        }

        [Test]
        public void JulianDateFormatterTests()
        {
            Assert.AreEqual(39797, JulianDateFormatter.ToDublinJulianDayNumber(new DateTime(2008, 12, 16)));
            // Invariant culture fixes the decimal separator. Julian days start at noon, so the
            // fraction 0.1079861111 is 2:35:30 past noon, i.e. 9330 s / 86400.
            Assert.AreEqual("39797.1079861111", string.Format(CultureInfo.InvariantCulture, "{0:0.##########}", JulianDateFormatter.ToDublinJulianDay(new DateTime(2008, 12, 16, 14, 35, 30))));

            // Without a variant the key gives the plain Julian day number.
            Assert.AreEqual("2454817", FormatLibrary.Format("{0:julian}", new DateTime(2008, 12, 16)));
            // The expected value is formatted with the current culture, and the nine decimal
            // places are the precision the formatter must produce.
            Assert.AreEqual(string.Format("{0}", 39797.107986111m), FormatLibrary.Format("{0:julian!DJD}", new DateTime(2008, 12, 16, 14, 35, 30)));


        }
        [Test]
        public void OpenOfficeDateFormatterTests()
        {
            // An empty variant after "!" formats the same as "oo". This day number is one
            // more than the Dublin number for the same date (39798 vs 39797).
            Assert.AreEqual(string.Format("{0}", 39798.0m), FormatLibrary.Format("{0:oo!}", new DateTime(2008, 12, 16)));
            Assert.AreEqual(string.Format("{0}", 39798.0m), FormatLibrary.Format("{0:oo}", new DateTime(2008, 12, 16)));
            Assert.AreEqual(string.Format("{0}", 39817.805081019m), FormatLibrary.Format("{0:oo!}", new DateTime(2009, 1, 4, 19, 19, 19)));
            // The "local" variant gives two days fewer than the default for the same moment (39815
            // vs 39817).
            Assert.AreEqual(string.Format("{0}", 39815.805081019m), FormatLibrary.Format("{0:oo!local}", new DateTime(2009, 1, 4, 19, 19, 19)));
            
        }
    }
}
