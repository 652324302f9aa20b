/*
 * Checks DatePartCollection, which is built with a separator character and filled through Add with
 * DatePart entries, each tagged by a DatePatternType. Contains and the type indexer look parts up
 * by that type; the indexer throws IndexOutOfRangeException when no part has the type.
 */
using System;
using NUnit.Framework;

namespace LorvoNo.Infrastructure.Utils.Tests
{
    /// <summary>
    /// DatePartCollection unit tests.
    /// </summary>
    [TestFixture]
    public class DatePartCollectionTest
    {
        /// <summary>
        /// Tests Contains method.
        /// </summary>
        [Test]
        public void TestContainsDatePart()
        {
            DatePartCollection collection = new DatePartCollection('/');
            collection.Add(new DatePart("DD", DatePatternType.Day));
            collection.Add(new DatePart("MM", DatePatternType.Month));
            collection.Add(new DatePart("YYYY", DatePatternType.Year));

            Assert.IsFalse(collection.Contains(DatePatternType.Hour));
            Assert.IsFalse(collection.Contains(DatePatternType.Minute));
            Assert.IsTrue(collection.Contains(DatePatternType.Day));
            Assert.IsTrue(collection.Contains(DatePatternType.Month));
            Assert.IsTrue(collection.Contains(DatePatternType.Year));
            // Full is not reported even though day, month and year are all present, so Contains
            // matches a part's exact type and does not combine parts.
            Assert.IsFalse(collection.Contains(DatePatternType.Full));
        }

        /// <summary>
        /// Tests type indexer.
        /// </summary>
        [Test]
        public void TestGetDatePartByType()
        {
            DatePartCollection collection = new DatePartCollection('/');
            collection.Add(new DatePart("YYYY", DatePatternType.Year));
            Assert.IsTrue(collection.Contains(DatePatternType.Year));
            DatePart part = collection[DatePatternType.Year];
            Assert.AreEqual(DatePatternType.Year, part.PartType);
        }

        /// <summary>
        /// Tests type indexer exception.
        /// </summary>
        [Test]
        public void TestGetDatePartByTypeException()
        {
            DatePartCollection collection = new DatePartCollection('/');
            // Assert.Fail runs only if the indexer returns; an empty collection must throw
            // IndexOutOfRangeException, not return null or a default part.
            Assert.Throws<IndexOutOfRangeException>(() =>
            {
                DatePart part = collection[DatePatternType.Second];
                Assert.Fail("Unexpected behavior: {0}", part);
            });
        }
    }
}
