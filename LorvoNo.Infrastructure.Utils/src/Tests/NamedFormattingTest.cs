using System;
using System.Data;
using NUnit.Framework;
using LorvoNo.Infrastructure.Utils.Context;
using LorvoNo.Infrastructure.Utils.Formatters;

namespace LorvoNo.Infrastructure.Utils.Tests
{
    /// <summary>
    /// Named formatting through contexts, the FormatLibrary keys that FormattersTest leaves out,
    /// and FormatLibrary.FormatValue.
    /// </summary>
    [TestFixture]
    public class NamedFormattingTest
    {
        /// <summary>
        /// A row view (Str = "Param", Amount = 1234.5) whose parent context is a row with
        /// Report = "Sales" and Str = "Parent".
        /// </summary>
        private static DataRowContext GetContext()
        {
            DataTable parentTable = new DataTable();
            parentTable.Columns.Add("Report", typeof(string));
            parentTable.Columns.Add("Str", typeof(string));
            parentTable.Rows.Add("Sales", "Parent");
            DataTable table = new DataTable();
            table.Columns.Add("Str", typeof(string));
            table.Columns.Add("Amount", typeof(decimal));
            table.Rows.Add("Param", 1234.5m);
            return new DataRowContext(new DataRowContext(parentTable.Rows[0]), table.DefaultView[0]);
        }

        [Test]
        public void TestNameFormatProcessorWithParentContext()
        {
            IContext context = GetContext();
            // The row's own Str hides the parent's; Report comes from the parent.
            Assert.AreEqual("Sales: Param 1234,50",
                NameFormatProcessor.Format("{Report}: {Str} {Amount:money}", FormatLibrary.Default, context));
            Assert.AreEqual("Sales: Param", NameFormatProcessor.FormatExact("{Report}: {Str}", context));
            // A missing name is empty text for Format and makes FormatExact give null.
            Assert.AreEqual("Sales: ", NameFormatProcessor.Format("{Report}: {Missing}", context));
            Assert.IsNull(NameFormatProcessor.FormatExact("{Report}: {Missing}", context));
        }

        [Test]
        public void TestContextFormatMethods()
        {
            AbstractContext context = GetContext();
            Assert.AreEqual("{Str}-{Missing}", context.Format("{Str}-{Missing}", FormatMethod.None));
            Assert.AreEqual("Param-", context.Format("{Str}-{Missing}", FormatMethod.Fuzzy));
            Assert.IsNull(context.Format("{Str}-{Missing}", FormatMethod.Exact));
        }

        [Test]
        public void TestFormatLibraryKeys()
        {
            Assert.AreEqual("123-45-6789|12345-6789|12345|1234,56|1235",
                FormatLibrary.Format("{0:SSN}|{0:zip}|{1:zip}|{2:money}|{2:money|c0}", "123456789", "12345", 1234.56m));
            Assert.AreEqual(String.Empty, FormatLibrary.Format("{0:zip}{0:money}{0:spell}", DBNull.Value));
            // Roubles agree with the last digits and тысяча is feminine; kopecks stay in digits.
            Assert.AreEqual("двадцать один рубль 01 копейка", FormatLibrary.Format("{0:spell}", 21.01m));
            Assert.AreEqual("две тысячи двенадцать рублей 02 копейки", FormatLibrary.Format("{0:spell}", 2012.02));
            Assert.AreEqual("минус пять миллиардов один миллион сто сорок четыре рубля 00 копеек",
                FormatLibrary.Format("{0:spell}", -5001000144m));
            Assert.AreEqual("ноль рублей 50 копеек", FormatLibrary.Format("{0:spell}", 0.499m));
        }

        [Test]
        public void TestFormatValue()
        {
            // NUnit runs the tests in an AppDomain of its own that holds no microsoft.visualstudio.*
            // assembly, so the mode is Default and a recognized key reaches its formatter.
            Assert.AreEqual(RunningMode.Default, RunningModeDetector.RunningMode);
            Assert.AreEqual("Ж", FormatLibrary.FormatValue("gender|М|Ж", "female"));
            // Other patterns go to standard .NET formatting; no pattern gives the plain value.
            Assert.AreEqual(string.Format("{0:N2}", 1.5), FormatLibrary.FormatValue("N2", 1.5));
            Assert.AreEqual("3", FormatLibrary.FormatValue(null, 3));
        }
    }
}
