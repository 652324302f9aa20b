/*
 * Checks how ParametersDictionary.Get<T> and ParseHelper.To<T> turn stored values of mixed kinds
 * (text, numbers, booleans, enums, dates and null) into the requested type. CreateDictonary builds
 * a fresh dictionary for each test, so the tests share no state. A missing key and a stored null
 * both give null or the type's default. Text conversions can take a culture, and text that cannot
 * be read as the target type throws FormatException.
 */
namespace LorvoNo.Infrastructure.Utils.Tests
{
    using System;
    using System.Globalization;
    using Collections;

    using NUnit.Framework;

    /// <summary>
    /// ParametersDictionary Tests.
    /// </summary>
    [TestFixture]
    public class ParametersDictionaryTest
    {
        /// <summary>
        /// Test enumeration.
        /// </summary>
        private enum TEST
        {
            /// <summary>
            /// First value.
            /// </summary>
            Black = -1,

            /// <summary>
            /// Second value.
            /// </summary>
            White = 1,

            /// <summary>
            /// Third value.
            /// </summary>
            Red = 5,
        }

        // RU date format: 30.11.1999
        private static readonly DateTime Date1999_11_30 = new DateTime(1999, 11, 30);

        /// <summary>
        /// Each key holds a different kind of source. key5 is null; key7, key8 and key9 hold an
        /// enum value, an enum name as text and an underlying int. key10 to key13 hold a date as a
        /// value and as text in the current, invariant and Russian formats. key0 is never set and
        /// stands for a missing key.
        /// </summary>
        private static ParametersDictionary CreateDictonary()
        {
            var dict = new ParametersDictionary();
            dict["key1"] = "str1";
            dict["key2"] = 1;
            dict["key3"] = "2";
            dict["key4"] = "empty";
            dict["key5"] = null;
            dict["key6"] = true;
            dict["key7"] = TEST.Black;
            dict["key8"] = TEST.Red.ToString();
            dict["key9"] = (int)TEST.White;
            dict["key10"] = DateTime.Today;
            dict["key11"] = DateTime.Today.ToString();
            dict["key12"] = DateTime.Today.ToString(CultureInfo.InvariantCulture);
            // Russian text puts the day first (30.11.1999); TestGetValueException2 relies on en-US
            // failing to read it.
            dict["key13"] = Date1999_11_30.ToString(CultureInfo.GetCultureInfo("ru"));
            return dict;
        }

        /// <summary>
        /// Test ParametersDictionary method(s).
        /// </summary>
        [Test]
        public void TestGetValue()
        {
            var dict = CreateDictonary();

            // general
            Assert.AreEqual(null, dict.Get<object>("key0"));
            // A stored null reads like a missing key: null here, 0 for int and false for bool
            // below.
            Assert.AreEqual(null, dict.Get<object>("key5"));
            // With object as the target, the stored int 1 comes back as an int.
            Assert.AreEqual(1, dict.Get<object>("key2"));

            // int
            Assert.AreEqual(0, dict.Get<int>("key0"));
            Assert.AreEqual(0, dict.Get<int>("key5"));
            Assert.AreEqual(5, dict.Get<int>("key0"), 5);
            Assert.AreEqual(1, dict.Get<int>("key2"));
            // An enum value converts to its underlying number, -1 for Black.
            Assert.AreEqual((int)TEST.Black, dict.Get<int>("key7"));

            // int?
            Assert.AreEqual(null, dict.Get<int?>("key0"));
            Assert.AreEqual(null, dict.Get<int?>("key5"));
            Assert.AreEqual(1, dict.Get<int?>("key2"));

            // string
            Assert.AreEqual(null, dict.Get<string>("key0"));
            Assert.AreEqual(null, dict.Get<string>("key5"));
            Assert.AreEqual("1", dict.Get<string>("key2"));
            // An enum value converted to string gives its name, not its number.
            Assert.AreEqual("Black", dict.Get<string>("key7"));
            Assert.AreEqual("empty", dict.Get<string>("key4"));

            // Boolean
            Assert.AreEqual(false, dict.Get<bool>("key0"));
            Assert.AreEqual(false, dict.Get<bool>("key5"));
            Assert.AreEqual(true, dict.Get<bool>("key6"));
            // The stored int 1 gives true.
            Assert.AreEqual(true, dict.Get<bool>("key2"));
            // The text "str1" gives false instead of throwing, unlike the int conversion of
            // "empty" in TestGetValueException1.
            Assert.AreEqual(false, dict.Get<bool>("key1"));

            // enum
            Assert.AreEqual(TEST.Black, dict.Get("key0", TEST.Black));
            Assert.AreEqual(TEST.Black, dict.Get<TEST>("key7"));
            // Enum name text parses to its member.
            Assert.AreEqual(TEST.Red, dict.Get<TEST>("key8"));
            // The stored int 1 maps by value to White.
            Assert.AreEqual(TEST.White, dict.Get<TEST>("key9"));

            // DateTime
            Assert.AreEqual(DateTime.Today, dict.Get<DateTime>("key10"));
            // key11 was written with the current culture, so reading it with no culture and with
            // CurrentCulture both give today.
            Assert.AreEqual(DateTime.Today, dict.Get<DateTime>("key11"));
            Assert.AreEqual(DateTime.Today, dict.Get<DateTime>("key11", CultureInfo.CurrentCulture));
            // key12 was written with InvariantCulture and is read back with the same culture.
            Assert.AreEqual(DateTime.Today, dict.Get<DateTime>("key12", CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Test ParametersDictionary method(s).
        /// </summary>
        [Test]
        public void TestGetNullableValue()
        {
            // 1) int?
            Assert.AreEqual(null, ParseHelper.To<int?>(null));
            Assert.AreEqual(1, ParseHelper.To<int?>(1));
            // The text "2" is parsed to 2, while the int 1 above passes through.
            Assert.AreEqual(2, ParseHelper.To<int?>("2"));

            // 2) decimal?
            Assert.AreEqual(2.1M, ParseHelper.To<decimal?>("2.1", CultureInfo.InvariantCulture));

            // 3) float?
            Assert.AreEqual(12.1F, ParseHelper.To<float?>("12.1", CultureInfo.InvariantCulture));

            // 4) double?
            Assert.AreEqual(212.1, ParseHelper.To<double?>("212.1", CultureInfo.InvariantCulture));

            // 5) DateTime?
            Assert.AreEqual(null, ParseHelper.To<DateTime?>(null));
            // Empty text gives null for a nullable target instead of throwing, with or without a
            // culture.
            Assert.AreEqual(null, ParseHelper.To<DateTime?>(string.Empty));
            Assert.AreEqual(null, ParseHelper.To<DateTime?>(string.Empty, CultureInfo.InvariantCulture));
            // InvariantCulture reads the year-month-day text as 15 June 2000.
            Assert.AreEqual(new DateTime(2000, 6, 15), ParseHelper.To<DateTime?>("2000-06-15", CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Test ParametersDictionary method(s).
        /// </summary>
        [Test]
        public void TestGetNullableBooleanValue()
        {
            // 1) String Values
            Assert.AreEqual(null, ParseHelper.To<bool?>(null));
            Assert.AreEqual(true, ParseHelper.To<bool?>(true));
            Assert.AreEqual(false, ParseHelper.To<bool?>(false));
            Assert.AreEqual(true, ParseHelper.To<bool?>(1));
            // The number 1 gives true, but the text "2" gives false.
            Assert.AreEqual(false, ParseHelper.To<bool?>("2"));
        }

        /// <summary>
        /// Test ParametersDictionary method(s).
        /// </summary>
        [Test]
        public void TestGetNullableEnumValue()
        {
            var dict = CreateDictonary();
            // A nullable enum target is reached by the same three routes as a plain enum: value,
            // name text and underlying int.
            Assert.AreEqual(TEST.Black, dict.Get<TEST?>("key7"));
            Assert.AreEqual(TEST.Red, dict.Get<TEST?>("key8"));
            Assert.AreEqual(TEST.White, dict.Get<TEST?>("key9"));
        }

        /// <summary>
        /// Test exception handling by ParametersDictionary method.
        /// </summary>
        [Test]
        public void TestGetValueException1()
        {
            var dict = CreateDictonary();
            // "empty" is not a number, so converting it to int throws instead of returning the
            // default.
            Assert.Throws<FormatException>(() => dict.Get<int>("key4"));
        }

        /// <summary>
        /// Test exception handling by ParametersDictionary method.
        /// </summary>
        [Test]
        public void TestGetValueException2()
        {
            var dict = CreateDictonary();
            // Writing the result only gives the call a use; the throw comes from Get reading
            // day-first Russian text with en-US, where 30 cannot be a month.
            Assert.Throws<FormatException>(() => System.Console.Out.Write(dict.Get<DateTime>("key13", CultureInfo.GetCultureInfo("en-US"))));
        }
    }
}
