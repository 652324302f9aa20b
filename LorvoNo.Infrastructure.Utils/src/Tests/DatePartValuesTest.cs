/*
 * Checks that DatePart.GetDateParts reads a format string into a DatePartCollection typed by the
 * tokens it finds, and that DatePartCollection.Split breaks a format into tokens.
 */
using System;
using NUnit.Framework;
namespace LorvoNo.Infrastructure.Utils.Tests
{
    /// <summary>
    /// DatePartValues unit tests.
    /// </summary>
    [TestFixture]
    public class DatePartValuesTest
    {
        /// <summary>
        /// Tests GetDateParts method.
        /// </summary>
        [Test]
        public void TestGetDateParts()
        {
            // Lower-case tokens are recognized, and the two-letter yy still yields a Year part;
            // only the three date types come out.
            DatePartCollection parts = GetParts("dd/mm/yy");
            Assert.IsNotNull(parts);
            Assert.IsTrue(parts.Contains(DatePatternType.Day));
            Assert.IsTrue(parts.Contains(DatePatternType.Month));
            Assert.IsTrue(parts.Contains(DatePatternType.Year));
            Assert.IsFalse(parts.Contains(DatePatternType.Hour));
            Assert.IsFalse(parts.Contains(DatePatternType.Minute));
            Assert.IsFalse(parts.Contains(DatePatternType.Second));
        }

        /// <summary>
        /// Tests DatePart.Split method.
        /// </summary>
        [Test]
        public void TestSplit()
        {
            string value = "dd/um:ss:yyyy";
            string[] expectedParts = new string[] {"dd", "um", "ss", "yyyy"};

            // Besides the given '/', the colon also splits, and the unknown token "um" is kept as
            // it stands, so Split does no validation of token names.
            string[] actualParts = DatePartCollection.Split(value, '/');
            Assert.AreEqual(expectedParts, actualParts);
        }

        /// <summary>
        /// Tests GetDateParts method with time.
        /// </summary>
        [Test]
        public void TestGetDatePartsWithTime()
        {
            // Here mm is Month and mi is Minute; a repeated dd token is accepted, and with no ss
            // token no Second part appears.
            DatePartCollection parts = GetParts("mm/dd/yyyy hh:dd:mi");
            Assert.IsNotNull(parts);
            Assert.IsTrue(parts.Contains(DatePatternType.Day));
            Assert.IsTrue(parts.Contains(DatePatternType.Month));
            Assert.IsTrue(parts.Contains(DatePatternType.Year));
            Assert.IsTrue(parts.Contains(DatePatternType.Hour));
            Assert.IsTrue(parts.Contains(DatePatternType.Minute));
            Assert.IsFalse(parts.Contains(DatePatternType.Second));
        }

        private static DatePartCollection GetParts(string value)
        {
            return DatePart.GetDateParts(value);
        }
    }
}
