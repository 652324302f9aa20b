/*
 * Tests StringUtil.IndexOf, which finds a string inside a StringBuilder and returns its index or
 * -1. A shared sentence is rebuilt before each test, and each private AssertIndexOf overload
 * forwards to the StringUtil.IndexOf overload with the same arguments. The shorter forms, which
 * pass no start or case flag, search from index 0 and ignore case, as the assertions show. A null
 * builder, a null or empty value, and a start outside the text throw.
 */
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
            // "one" appears at index 0 and again at index 24 and later, and "two" starts at index
            // 4.
            _text = new StringBuilder( "one two three four five one one one" );
        }

        [Test]
        public void DifferentCases()
        {
            // With no case flag the search ignores case, so "Two" and "TWO" both match "two" at
            // index 4; passing false makes only an exact-case match count.
            this.AssertIndexOf( 4, "Two" );
            this.AssertIndexOf( -1, "TWO", 0, false );
            this.AssertIndexOf( -1, "tWO", 0, false );
            this.AssertIndexOf( 4, "TWO" );
            this.AssertIndexOf( 8, "three" );
            this.AssertIndexOf( 8, "three", 0, false );
            this.AssertIndexOf( 14, "four" );
            this.AssertIndexOf( 4, "tWO" );
            this.AssertIndexOf( 14, "four", 0, false );
        }

        [Test]
        public void DifferentCultures()
        {
            // comparison is the same regardless of the culture, INVARIANT or not INVARIANT
            this.AssertIndexOf( 4, "TWO" );
            this.AssertIndexOf( 8, "three" );
            this.AssertIndexOf( -1, "TWO", 0, false );
            // An explicit culture, current or invariant, gives the same indexes as the default
            // call for these words.
            this.AssertIndexOf( 4, "TWO", 0, true, CultureInfo.CurrentCulture );
            this.AssertIndexOf( 8, "three", 0, true, CultureInfo.CurrentCulture );
            this.AssertIndexOf( 4, "TWO", 0, true, CultureInfo.InvariantCulture );
            this.AssertIndexOf( 8, "three", 0, true, CultureInfo.InvariantCulture );
            // Text that is not there gives -1, with the default arguments and with the ru-RU
            // culture alike.
            this.AssertIndexOf( -1, "cne" );
            this.AssertIndexOf( -1, "brq", 0, true, new CultureInfo( "ru-RU" ) );
        }

        [Test]
        public void DifferentStarts()
        {
            // From index 11 the next "one" is the one at 24; case-sensitive "One" is never found.
            this.AssertIndexOf( 24, "One", 11 );
            this.AssertIndexOf( 0, "One" );
            this.AssertIndexOf( 24, "One", 1 );
            this.AssertIndexOf( 24, "One", 10 );
            this.AssertIndexOf( 0, "OnE" );
            this.AssertIndexOf( 24, "OnE", 1 );
            this.AssertIndexOf( -1, "One", 11, false );
            this.AssertIndexOf( -1, "One", 0, false );
            this.AssertIndexOf( -1, "One", 1, false );
            this.AssertIndexOf( -1, "One", 10, false );
            this.AssertIndexOf( -1, "OnE", 0, false );
            this.AssertIndexOf( -1, "OnE", 1, false );
            this.AssertIndexOf( 4, "TWO" );
            // The search runs forward only: "three" begins at 8, so from 12 or 13 it is not found.
            this.AssertIndexOf( -1, "three", 12 );
            this.AssertIndexOf( -1, "three", 13 );
            this.AssertIndexOf( 24, "One", 11 );
            this.AssertIndexOf( 0, "One" );
            this.AssertIndexOf( 24, "One", 1 );
        }

        [Test]
        public void DifferentValues()
        {
            this.AssertIndexOf( -1, "absent" );
            // A match may begin mid-word: "ne two three" starts at index 1, inside the first
            // "one".
            this.AssertIndexOf( 1, "ne two three" );
            this.AssertIndexOf( 0, "OnE" );
            this.AssertIndexOf( 24, "OnE", 1 );
            // " one " needs spaces on both sides; the "one" at 0 has none before it, so the first
            // match is the space at 23 before the "one" at 24.
            this.AssertIndexOf( 23, " one " );
            this.AssertIndexOf( 23, " one ", 10 );
        }

        [Test]
        public void EmptyBuilder()
        {
            StringBuilder empty = new StringBuilder();

            // An empty builder gives -1 rather than throwing.
            Assert.AreEqual( -1, StringUtil.IndexOf( empty, "One" ) );
        }

        [Test]
        public void EmptyValue()
        {
            // An empty value throws ArgumentNullException, the same exception as a null one.
            Assert.Throws<ArgumentNullException>( () => this.AssertIndexOf( -1, string.Empty, 0 ) );
        }

        [Test]
        public void NoBuilder()
        {
            // A null builder throws ArgumentNullException even when the value and start are valid.
            Assert.Throws<ArgumentNullException>( () => StringUtil.IndexOf( null, "Two", 0 ) );
        }

        [Test]
        public void NoValue()
        {
            Assert.Throws<ArgumentNullException>( () => this.AssertIndexOf( -1, null, 0 ) );
        }

        [Test]
        public void TooBigStart()
        {
            // Start 200 lies past the 35-character text and throws ArgumentException, as does the
            // negative start below.
            Assert.Throws<ArgumentException>( () => this.AssertIndexOf( -1, "1", 200 ) );
        }

        [Test]
        public void TooSmallStart()
        {
            Assert.Throws<ArgumentException>( () => this.AssertIndexOf( -1, "1", -1 ) );
        }

        /// <summary>
        /// Two-argument form: no start index or case flag is passed on.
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
