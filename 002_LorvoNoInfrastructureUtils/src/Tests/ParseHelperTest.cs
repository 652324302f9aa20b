namespace LorvoNo.Infrastructure.Utils.Tests
{
    using System;

    using NUnit.Framework;

    /// <summary>
    /// ParseHelper Tests.
    /// </summary>
    [TestFixture]
    public class ParseHelperTest
    {
        /// <summary>
        /// Test ParseHelper method(s).
        /// </summary>
        [Test]
        public void TestGetEnumValue()
        {
            // test valid value(s)
            Assert.AreEqual(TypeCode.Single, ParseHelper.GetEnumValue<TypeCode>("Single"));
            Assert.AreEqual(TypeCode.String, ParseHelper.GetEnumValue<TypeCode>("String"));
            // With a default given, null or empty text returns the default.
            Assert.AreEqual(TypeCode.Decimal, ParseHelper.GetEnumValue((string)null, TypeCode.Decimal));
            Assert.AreEqual(TypeCode.Int16, ParseHelper.GetEnumValue(string.Empty, TypeCode.Int16));
            Assert.AreEqual(TypeCode.DBNull, ParseHelper.GetEnumValue("DBNull", TypeCode.DBNull));
        }

        /// <summary>
        /// Test ParseHelper method(s).
        /// </summary>
        [Test]
        [ExpectedException(typeof(ArgumentNullException))]
        public void TestGetEnumValueException1()
        {
            // Without a default, null throws ArgumentNullException and empty text throws
            // ArgumentException.
            ParseHelper.GetEnumValue<TypeCode>(null);
        }

        /// <summary>
        /// Test ParseHelper method(s).
        /// </summary>
        [Test]
        [ExpectedException(typeof(ArgumentException))]
        public void TestGetEnumValueException2()
        {
            ParseHelper.GetEnumValue<TypeCode>(string.Empty);
        }

        /// <summary>
        /// Test ParseHelper method(s).
        /// </summary>
        [Test]
        [ExpectedException(typeof(ArgumentException))]
        public void TestGetEnumValueException3()
        {
            // "DBNull" is a TypeCode name yet throws here with no default, while the call with a
            // default accepts it.
            ParseHelper.GetEnumValue<TypeCode>("DBNull");
        }
    }
}
