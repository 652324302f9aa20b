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
        public void TestGetEnumValueException1()
        {
            // Without a default, null throws ArgumentNullException and empty text throws
            // ArgumentException.
            Assert.Throws<ArgumentNullException>(() => ParseHelper.GetEnumValue<TypeCode>(null));
        }

        /// <summary>
        /// Test ParseHelper method(s).
        /// </summary>
        [Test]
        public void TestGetEnumValueException2()
        {
            Assert.Throws<ArgumentException>(() => ParseHelper.GetEnumValue<TypeCode>(string.Empty));
        }

        /// <summary>
        /// Test ParseHelper method(s).
        /// </summary>
        [Test]
        public void TestGetEnumValueException3()
        {
            // A text that names no TypeCode throws.
            Assert.Throws<ArgumentException>(() => ParseHelper.GetEnumValue<TypeCode>("NoSuchCode"));
        }
    }
}
