/*
 * Checks IntInterval, a pair of integer bounds, through its constructors, ExpandToInclude, Parse
 * and GetNames. Each test changes one interval in place and asserts its bounds after every step,
 * so each assert depends on the calls before it in the same method. A reversed interval keeps
 * Start above End, and expansion keeps that direction.
 */
namespace LorvoNo.Infrastructure.Utils.Tests
{
    using LorvoNo.Infrastructure.Utils;

    using NUnit.Framework;

    /// <summary>
    /// IntIntervalTest Test fixture.
    /// </summary>
    [TestFixture]
    public class IntIntervalTest
    {
        /// <summary>
        /// Test IntInterval expansion methods.
        /// </summary>
        [Test]
        public void TestExpandToInclude()
        {
            // Size counts both ends: 200 - 100 + 1 = 101.
            var interval = new IntInterval(100, 200);
            Assert.AreEqual(interval.Size, 101);
            Assert.AreEqual(interval.Start, 100);
            Assert.AreEqual(interval.End, 200);
            // 101 already lies within 100..200, so neither bound moves.
            interval.ExpandToInclude(101);
            Assert.AreEqual(interval.Start, 100);
            Assert.AreEqual(interval.End, 200);
            // 99 is below the low bound, so only Start moves; 300 later moves only End.
            interval.ExpandToInclude(99);
            Assert.AreEqual(interval.Start, 99);
            Assert.AreEqual(interval.End, 200);
            interval.ExpandToInclude(300);
            Assert.AreEqual(interval.Start, 99);
            Assert.AreEqual(interval.End, 300);
        }

        /// <summary>
        /// Test IntInterval expansion methods reversed.
        /// </summary>
        [Test]
        public void TestExpandToIncludeReversed()
        {
            // Start above End marks the interval as reversed, and Size is still 20 - 10 + 1 = 11.
            var interval = new IntInterval(20, 10);
            Assert.AreEqual(interval.Size, 11);
            Assert.IsTrue(interval.Reversed);
            Assert.AreEqual(interval.Start, 20);
            Assert.AreEqual(interval.End, 10);
            // 15 lies between the bounds, so nothing changes.
            interval.ExpandToInclude(15);
            Assert.AreEqual(interval.Start, 20);
            Assert.AreEqual(interval.End, 10);
            // In a reversed interval the low bound is End, so 9 lowers End and Start stays 20.
            interval.ExpandToInclude(9);
            Assert.AreEqual(interval.Start, 20);
            Assert.AreEqual(interval.End, 9);
            // 200 exceeds the high bound, which here is Start, so Start moves and the interval
            // stays reversed.
            interval.ExpandToInclude(200);
            Assert.AreEqual(interval.Start, 200);
            Assert.AreEqual(interval.End, 9);
        }

        /// <summary>
        /// Test IntInterval Parse method.
        /// </summary>
        [Test]
        public void TestParse()
        {
            var interval = new IntInterval();
            // With the default constructor the numbers are taken as the bounds as written:
            // 2000-2007 gives 2000..2007.
            interval.Parse("2000-2007");
            Assert.AreEqual(interval.Start, 2000);
            Assert.AreEqual(interval.End, 2007);
            // A comma separates the bounds just as a dash does.
            interval.Parse("1995,2007");
            Assert.AreEqual(interval.Start, 1995);
            Assert.AreEqual(interval.End, 2007);
            // Here the first and last of three numbers become the bounds, 1995 and 2010, and 2007
            // lies between them.
            interval.Parse("1995,2007-2010");
            Assert.AreEqual(interval.Start, 1995);
            Assert.AreEqual(interval.End, 2010);
            // The constructor value is a base year; each number of the text is read as an offset
            // from it.
            interval = new IntInterval(2000);
            // -5 gives 2000-5=1995 and 20 gives 2000+20=2020.
            interval.Parse("-5,20");
            Assert.AreEqual(interval.Start, 1995);
            Assert.AreEqual(interval.End, 2020);
            interval = new IntInterval(2000);
            // A sign right after a number starts the next one, so -5 and +35 give 1995..2035.
            interval.Parse("-5+35");
            Assert.AreEqual(interval.Start, 1995);
            Assert.AreEqual(interval.End, 2035);
            interval = new IntInterval(2000);
            // An offset of 0 keeps the base year, so the interval is 2000..2055.
            interval.Parse("0+55");
            Assert.AreEqual(interval.Start, 2000);
            Assert.AreEqual(interval.End, 2055);
            interval = new IntInterval(2000);
            // A colon also separates the offsets: -100 gives 1900 and 15 gives 2015.
            interval.Parse("-100:15");
            Assert.AreEqual(interval.Start, 1900);
            Assert.AreEqual(interval.End, 2015);
            interval = new IntInterval(2000);
            // An explicit + after the colon reads like an unsigned offset, so +10 gives 2010.
            interval.Parse("-100:+10");
            Assert.AreEqual(interval.Start, 1900);
            Assert.AreEqual(interval.End, 2010);
        }

        /// <summary>
        /// Test IntInterval GetNames method.
        /// </summary>
        [Test]
        public void TestGetNames()
        {
            var interval = new IntInterval(1, 5);
            // Five values, named by their numbers.
            Assert.AreEqual(interval.Size, 5);
            string[] names = { "1", "2", "3", "4", "5" };
            // GetNames gives each value from Start to End as its decimal text, in order.
            Assert.AreEqual(names, interval.GetNames());
        }

        /// <summary>
        /// Test IntInterval GetNames method reversed.
        /// </summary>
        [Test]
        public void TestGetNamesReversed()
        {
            // Names run from Start down to End, so 5, 4, 3 gives a Size of 3.
            var interval = new IntInterval(5, 3);
            Assert.AreEqual(interval.Size, 3);
            Assert.IsTrue(interval.Reversed);
            string[] names = { "5", "4", "3" };
            Assert.AreEqual(names, interval.GetNames());
        }
    }
}
