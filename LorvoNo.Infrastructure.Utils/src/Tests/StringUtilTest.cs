namespace LorvoNo.Infrastructure.Utils.Tests
{
    using NUnit.Framework;
    using System.Web;

    /// <summary>
    /// StringUtilTest Test fixture.
    /// </summary>
    [TestFixture]
    public class StringUtilTest
    {
        /// <summary>
        /// FirstNonEmpty test.
        /// </summary>
        [Test]
        public void FirstNonEmpty()
        {
            Assert.AreEqual("1", StringUtil.FirstNonEmpty("1", "2", "3"));
            // With no non-empty value, the result is an empty string rather than null.
            Assert.AreEqual(string.Empty, StringUtil.FirstNonEmpty(string.Empty));
            Assert.AreEqual(string.Empty, StringUtil.FirstNonEmpty(string.Empty, string.Empty));
            Assert.AreEqual("1", StringUtil.FirstNonEmpty(string.Empty, string.Empty, "1"));
            // A lone null argument binds as a null array, and still gives an empty string.
            Assert.AreEqual(string.Empty, StringUtil.FirstNonEmpty(null));
            Assert.AreEqual(string.Empty, StringUtil.FirstNonEmpty(null, null));
            Assert.AreEqual(string.Empty, StringUtil.FirstNonEmpty(null, null, null));
            Assert.AreEqual("1", StringUtil.FirstNonEmpty(null, null, null, "1"));
        }

        /// <summary>
        /// Removal of non-digit characters from a string.
        /// </summary>
        [Test]
        public void TestRemoveNonDigits()
        {
            // Remove drops every character found in the second argument, wherever it stands.
            Assert.AreEqual("12345", StringUtil.Remove("a1b2c3d4e5", "abcde"));
            Assert.AreEqual("abcde", StringUtil.Remove("a1b2c3d4e5", "12345"));
            Assert.AreEqual("12345", StringUtil.Remove("a1b2c3d4e5", "abcde"));
        }

        /// <summary>
        /// Test removal of spaces from a string.
        /// </summary>
        [Test]
        public void TestRemoveSpaces()
        {
            // RemoveSpaces drops tabs and newlines, not only spaces.
            Assert.AreEqual("12345", StringUtil.RemoveSpaces("   1 2 3\n4  \t5   "));
            Assert.AreEqual("asymbolsareyouaboutonly", StringUtil.Remove("as ym bo ls   ar ey  ou   ab ou to nl  y", " "));
        }

        /// <summary>
        /// Test removal of nonword characters from a string.
        /// </summary>
        [Test]
        public void TestRemoveNonwordCharacters()
        {
            Assert.AreEqual("12345", StringUtil.RemoveNonwordCharacters("   1 2 3\n4  \t5   "));
            // Only word characters remain; punctuation and whitespace are removed.
            Assert.AreEqual("1345", StringUtil.RemoveNonwordCharacters("@#1@!3!%^#$4!@#$@$5#;."));
            // Removing every character of the input from itself leaves nothing.
            Assert.AreEqual(string.Empty, StringUtil.Remove("@#1@!3!%^#$4!@#$@$5#;.", "@#1@!3!%^#$4!@#$@$5#;."));
        }

        /// <summary>
        /// Test ConstructValidID.
        /// </summary>
        [Test]
        public void TestConstructValidID()
        {
            // Invalid characters are dropped, and an identifier may not start with a digit.
            string expected = "_1345";
            Assert.AreEqual(expected, StringUtil.ConstructValidID("@#1@!3!%^#$4!@#$@$5#;."));
            Assert.AreEqual(string.Empty, StringUtil.Remove("@#1@!3!%^#$4!@#$@$5#;.", "@#1@!3!%^#$4!@#$@$5#;."));
        }

        /// <summary>
        /// Test ProcessMacro.
        /// </summary>
        [Test]
        public void TestMacroStringUtil()
        {
            Assert.AreEqual(MacroStringType.None, MacroStringUtil.GetMacroStringType("sdfas#"));
            // Square brackets mark a Date macro and curly braces a ColumnReference; other text is
            // None.
            Assert.AreEqual(MacroStringType.Date, MacroStringUtil.GetMacroStringType("[dafad]"));
            Assert.AreEqual(MacroStringType.ColumnReference, MacroStringUtil.GetMacroStringType("{ad$466}"));

            // The type picks which bracket pair is stripped: ColumnReference takes the inner
            // braces, Date the outer square brackets.
            Assert.AreEqual("ad$466", MacroStringUtil.GetMacroStringContent(MacroStringType.ColumnReference, "[{ad$466}]"));
            Assert.AreEqual("{ad$466}", MacroStringUtil.GetMacroStringContent(MacroStringType.Date, "[{ad$466}]"));
            // None gives an empty string whatever the text.
            Assert.AreEqual(string.Empty, MacroStringUtil.GetMacroStringContent(MacroStringType.None, "[{ad$466}]"));

            Assert.AreEqual("@Param1", MacroStringUtil.ExtractColumnNameFromRequestParameter("$Param1=@Param1", "$Param1"));
            Assert.AreEqual("@Param1", MacroStringUtil.ExtractColumnNameFromRequestParameter("Param1=@Param1&Param2=@Param2", "Param1"));
            Assert.AreEqual(string.Empty, MacroStringUtil.ExtractColumnNameFromRequestParameter("Param1=@Param1&Param2=@Param2", string.Empty));
            // A name that is not in the query gives an empty string, as do empty or null input.
            Assert.AreEqual(string.Empty, MacroStringUtil.ExtractColumnNameFromRequestParameter("Param1=@Param1&Param2=@Param2", "Param3"));
            Assert.AreEqual(string.Empty, MacroStringUtil.ExtractColumnNameFromRequestParameter("Param1=@Param1&Param2=@Param2", string.Empty));
            Assert.AreEqual(string.Empty, MacroStringUtil.ExtractColumnNameFromRequestParameter(string.Empty, string.Empty));
            Assert.AreEqual(string.Empty, MacroStringUtil.ExtractColumnNameFromRequestParameter(null, string.Empty));
        }

        /// <summary>
        /// Test SubstringBefore and SubstringAfter.
        /// </summary>
        [Test]
        public void TestSubstringBeforeAndAfter()
        {
            const string Str = "xxxxxabcdxaaxbc";
            // A null separator acts as an empty one.
            Assert.AreEqual(Str, StringUtil.SubstringAfter(Str, null));
            Assert.AreEqual(string.Empty, StringUtil.SubstringBefore(Str, null));
            // An empty separator matches at index 0: everything is after it and nothing before it.
            Assert.AreEqual(Str, StringUtil.SubstringAfter(Str, string.Empty));
            Assert.AreEqual(string.Empty, StringUtil.SubstringBefore(Str, string.Empty));
            // The separator ends the string, so nothing follows it and the start precedes it.
            Assert.AreEqual(string.Empty, StringUtil.SubstringAfter(Str, "xaaxbc"));
            Assert.AreEqual("xxxxxabcd", StringUtil.SubstringBefore(Str, "xaaxbc"));
            Assert.AreEqual("xxxxx", StringUtil.SubstringBefore(Str, "abcdxaaxbc"));

            // separate problem
            Assert.AreEqual(string.Empty, StringUtil.SubstringBefore(StringUtil.SubstringAfter(Str, "abcdxaaxbc"), "x"));
            Assert.AreEqual(string.Empty, StringUtil.SubstringAfter(StringUtil.SubstringAfter(Str, "abcdxaaxbc"), "x"));
        }

        /// <summary>
        /// Test MiddleIndexOf.
        /// </summary>
        [Test]
        public void TestMiddleIndexOf()
        {
            // Null or empty text gives -1; text with no separator gives its middle, here 0.
            Assert.AreEqual(-1, StringUtil.MiddleIndexOf(null, ' '));
            Assert.AreEqual(-1, StringUtil.MiddleIndexOf(string.Empty, ' '));
            Assert.AreEqual(0, StringUtil.MiddleIndexOf("a", ' '));
            Assert.AreEqual(1, StringUtil.MiddleIndexOf("a a", ' '));
            Assert.AreEqual(1, StringUtil.MiddleIndexOf("a a b", ' '));
            Assert.AreEqual(1, StringUtil.MiddleIndexOf("a a a b", ' '));
            // "aa aaa aaa" has spaces at 2 and 6 and its middle at 5: the last separator before
            // the middle is taken, not the nearest one.
            Assert.AreEqual(2, StringUtil.MiddleIndexOf("aa aaa aaa", ' '));
            // Spaces sit at 4 and 10 in 13 characters; 4 is expected.
            Assert.AreEqual(4, StringUtil.MiddleIndexOf("aaaa aaaaa aa", ' '));
        }

        /// <summary>
        /// Test EncodeJsString.
        /// </summary>
        [Test]
        public void TestEncodeJsString()
        {
            // Null and empty both encode to an empty string.
            Assert.AreEqual(string.Empty, StringUtil.EncodeJsString(null));
            Assert.AreEqual(string.Empty, StringUtil.EncodeJsString(string.Empty));
            Assert.AreEqual("30", StringUtil.EncodeJsString("30"));
            Assert.AreEqual("test", StringUtil.EncodeJsString("test"));
            // Non-ASCII letters, "+", "&" and "\" pass through unchanged; only single quotes are
            // escaped.
            Assert.AreEqual("клей БФ 20+25г", StringUtil.EncodeJsString("клей БФ 20+25г"));
            Assert.AreEqual("#18a26aa7fc8a47b1bab66e5772ba4289", StringUtil.EncodeJsString("#18a26aa7fc8a47b1bab66e5772ba4289"));
            Assert.AreEqual(@" test & \", StringUtil.EncodeJsString(@" test & \"));
            Assert.AreEqual("\\'test\\'", StringUtil.EncodeJsString("'test'"));
            // The quoted form puts EncodeJsString's text in single quotes.
            Assert.AreEqual("''", StringUtil.EncodeJsStringWithQuotes(null));
            Assert.AreEqual("''", StringUtil.EncodeJsStringWithQuotes(string.Empty));
            Assert.AreEqual("'30'", StringUtil.EncodeJsStringWithQuotes("30"));
        }
    }
}
