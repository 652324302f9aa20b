/*
 * Checks whether template cell text is a repeat marker of the given kind and, for the numbered
 * kinds, extracts the integer between the brackets. Each numbered kind accepts a short sigil form
 * and a named function form. The RepeatContainer kind matches only the whole text and yields no
 * number.
 */
using System;

static class ReferenceParser
{
    internal static bool TryParseReference(ReferenceKind kind, string text, out int value)
    {
        value = 0;
        // Null or empty text returns false with value 0 before any pattern is tried.
        if (string.IsNullOrEmpty(text))
        {
            return false;
        }
        switch (kind)
        {
            case ReferenceKind.RepeatCol:
                {
                    // The prefix regex is not anchored at the end, and the substring drops exactly
                    // one trailing character. "${12}" yields "12" and so 12, and "RepeatCol(7)"
                    // gives Substring(10, 1) = "7", while "${12}x" leaves "12}" and fails.
                    return (System.Text.RegularExpressions.Regex.IsMatch(
                        text, "^\\${.+}")
                        && Int32.TryParse(text.Substring("${".Length, text.Length - "${".Length - 1), out value))
                        || (System.Text.RegularExpressions.Regex.IsMatch(
                        text, "^RepeatCol\\([^,;]+\\)")
                        && Int32.TryParse(text.Substring("RepeatCol".Length + 1, text.Length - "RepeatCol".Length - 2), out value));
                }

            case ReferenceKind.VerticalRepeatCol:
                {
                    // The function forms of the vertical kinds use * in the regex, so an empty
                    // "VerticalRepeatCol()" passes the match but then fails the integer parse.
                    return (System.Text.RegularExpressions.Regex.IsMatch(
                        text, "^\\$\\*{.+}")
                        && Int32.TryParse(text.Substring("$*{".Length, text.Length - "$*{".Length - 1), out value))
                        || (System.Text.RegularExpressions.Regex.IsMatch(
                        text, "^VerticalRepeatCol\\([^,;]*\\)")
                        && Int32.TryParse(text.Substring("VerticalRepeatCol".Length + 1, text.Length - "VerticalRepeatCol".Length - 2), out value));
                }

            case ReferenceKind.RepeatRow:
                {
                    return (System.Text.RegularExpressions.Regex.IsMatch(
                        text, "^#{.+}")
                        && Int32.TryParse(text.Substring("#{".Length, text.Length - "#{".Length - 1), out value))
                        || (System.Text.RegularExpressions.Regex.IsMatch(
                        text, "^RepeatRow\\([^,;]+\\)")
                        && Int32.TryParse(text.Substring("RepeatRow".Length + 1, text.Length - "RepeatRow".Length - 2), out value));
                }

            case ReferenceKind.VerticalRepeatRow:
                {
                    return (System.Text.RegularExpressions.Regex.IsMatch(
                        text, "^\\%{.+}")
                        && Int32.TryParse(text.Substring("%{".Length, text.Length - "%{".Length - 1), out value))
                        || (System.Text.RegularExpressions.Regex.IsMatch(
                        text, "^VerticalRepeatRow\\([^,;]*\\)")
                        && Int32.TryParse(text.Substring("VerticalRepeatRow".Length + 1, text.Length - "VerticalRepeatRow".Length - 2), out value));
                }

            case ReferenceKind.RepeatContainer:
                {
                    // A whole-text, case-insensitive match against either spelling; value stays 0.
                    return string.Equals("RepeatContainer".Substring(0), text, StringComparison.OrdinalIgnoreCase)
                        || string.Equals("{Repeat}", text, StringComparison.OrdinalIgnoreCase);
                }
        }
        // Any other kind falls through to false with value 0.
        return false;
    }
}
