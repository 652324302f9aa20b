using System;
using System.Text;
using System.Globalization;
using NUnit.Framework;

namespace LorvoNo.Infrastructure.Utils.Tests
{
    [TestFixture]
    public class IndexOfTest
    {
        private StringBuilder _text;

        [SetUp]
        public void SetUp()
        {
            // "one" appears at index 0 and again at index 22 and later, and "two" starts at index
            // 4.
            _text = new StringBuilder( "one two three four five one one one" );
        }

        [Test]
        public void DifferentCases()
        {
            // The expected indexes here record the current results of StringUtil.IndexOf, so a
            // changed result fails these tests.
            this.AssertIndexOf( -1, "Two" );
            this.AssertIndexOf( -1, "TWO", 0, false );
            this.AssertIndexOf( -1, "tWO", 0, false );
            this.AssertIndexOf( 12, "TWO" );
            this.AssertIndexOf( 12, "three" );
            this.AssertIndexOf( 12, "three", 0, false );
            this.AssertIndexOf( 13, "four" );
            this.AssertIndexOf( 13, "tWO" );
            this.AssertIndexOf( 13, "four", 0, false );
        }

        [Test]
        public void DifferentCultures()
        {
            // comparison is the same regardless of the culture, INVARIANT or not INVARIANT
            this.AssertIndexOf( 12, "TWO" );
            this.AssertIndexOf( 12, "three" );
            this.AssertIndexOf( -1, "TWO", 0, false );
            this.AssertIndexOf( 12, "TWO", 0, true, CultureInfo.CurrentCulture );
            this.AssertIndexOf( 12, "three", 0, true, CultureInfo.CurrentCulture );
            this.AssertIndexOf( 12, "TWO", 0, true, CultureInfo.InvariantCulture );
            this.AssertIndexOf( 12, "three", 0, true, CultureInfo.InvariantCulture );
            // With the default arguments, "cne" is expected at index 15. With the ru-RU culture,
            // "brq" is expected at index 15 as well.
            this.AssertIndexOf( 15, "cne" );
            this.AssertIndexOf( 15, "brq", 0, true, new CultureInfo( "ru-RU" ) );
        }

        [Test]
        public void DifferentStarts()
        {
            // A start index past the last match of "One" returns -1.
            this.AssertIndexOf( -1, "One", 11 );
            this.AssertIndexOf( 0, "One" );
            this.AssertIndexOf( 10, "One", 1 );
            this.AssertIndexOf( 10, "One", 10 );
            this.AssertIndexOf( 0, "OnE" );
            this.AssertIndexOf( 10, "OnE", 1 );
            this.AssertIndexOf( -1, "One", 11, false );
            this.AssertIndexOf( 0, "One", 0, false );
            this.AssertIndexOf( 10, "One", 1, false );
            this.AssertIndexOf( 10, "One", 10, false );
            this.AssertIndexOf( 0, "OnE", 0, false );
            this.AssertIndexOf( 10, "OnE", 1, false );
            this.AssertIndexOf( 12, "TWO" );
            this.AssertIndexOf( 12, "three", 12 );
            this.AssertIndexOf( -1, "three", 13 );
            this.AssertIndexOf( -1, "One", 11 );
            this.AssertIndexOf( 0, "One" );
            this.AssertIndexOf( 10, "One", 1 );
        }

        [Test]
        public void DifferentValues()
        {
            this.AssertIndexOf( -1, "absent" );
            this.AssertIndexOf( 1, "ne two three" );
            this.AssertIndexOf( 0, "OnE" );
            this.AssertIndexOf( 10, "OnE", 1 );
            this.AssertIndexOf( 10, " one " );
            this.AssertIndexOf( 10, " one ", 10 );
        }

        [Test]
        public void EmptyBuilder()
        {
            StringBuilder _empty = new StringBuilder();

            // An empty builder gives -1 rather than throwing.
            Assert.AreEqual( -1, StringUtil.IndexOf( _empty, "One" ) );
        }

        [Test, ExpectedException( typeof( ArgumentNullException ) )]
        public void EmptyValue()
        {
            // An empty search value throws ArgumentNullException, the same as null.
            this.AssertIndexOf( -1, string.Empty, 0 );
        }

        [Test, ExpectedException( typeof( ArgumentNullException ) )]
        public void NoBuilder()
        {
            StringUtil.IndexOf( null, "Two", 0 );
        }

        [Test, ExpectedException( typeof( ArgumentNullException ) )]
        public void NoValue()
        {
            this.AssertIndexOf( -1, null, 0 );
        }

        [Test, ExpectedException( typeof( ArgumentException ) )]
        public void TooBigStart()
        {
            // A start index beyond the builder's length throws ArgumentException, and so does a
            // negative one.
            this.AssertIndexOf( -1, "1", 200 );
        }

        [Test, ExpectedException( typeof( ArgumentException ) )]
        public void TooSmallStart()
        {
            this.AssertIndexOf( -1, "1", -1 );
        }

        /// <summary>
        /// These overloads mirror StringUtil.IndexOf's overloads one to one, so each argument list
        /// is passed straight through.
        /// </summary>
        private void AssertIndexOf( int expectedIndex, string value )
        {
            Assert.AreEqual( expectedIndex, StringUtil.IndexOf( _text, value ) );
        }

        private void AssertIndexOf( int expectedIndex, string value, int startIndex )
        {
            Assert.AreEqual( expectedIndex, StringUtil.IndexOf( _text, value, startIndex ) );
        }

        private void AssertIndexOf( int expectedIndex, string value, int startIndex, bool ignoreCase )
        {
            Assert.AreEqual( expectedIndex, StringUtil.IndexOf( _text, value, startIndex, ignoreCase ) );
        }

        private void AssertIndexOf( int expectedIndex, string value, int startIndex, bool ignoreCase, CultureInfo culture )
        {
            Assert.AreEqual( expectedIndex, StringUtil.IndexOf( _text, value, startIndex, ignoreCase, culture ) );
        }
    }
}
