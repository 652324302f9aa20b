using System.Web;

namespace LorvoNo.Infrastructure.Utils
{
    /// <summary>
    /// Reads macro strings: [date] macros, {column} references and request parameters.
    /// </summary>
    public static class MacroStringUtil
    {
        /// <summary>
        /// Gives <see cref="MacroStringType.Date"/> for text in square brackets,
        /// <see cref="MacroStringType.ColumnReference"/> for text in curly braces and
        /// <see cref="MacroStringType.None"/> for anything else.
        /// </summary>
        public static MacroStringType GetMacroStringType(string text)
        {
            if (IsEnclosed(text, '[', ']'))
                return MacroStringType.Date;
            if (IsEnclosed(text, '{', '}'))
                return MacroStringType.ColumnReference;
            return MacroStringType.None;
        }

        /// <summary>
        /// Gives the text between the outermost brackets of the kind that <paramref name="type"/>
        /// names, or an empty string if there are none.
        /// </summary>
        public static string GetMacroStringContent(MacroStringType type, string text)
        {
            if (type == MacroStringType.Date)
                return GetEnclosed(text, '[', ']');
            if (type == MacroStringType.ColumnReference)
                return GetEnclosed(text, '{', '}');
            return string.Empty;
        }

        /// <summary>
        /// Gives the value of the parameter <paramref name="name"/> in a request query such as
        /// "Param1=@Param1&amp;Param2=@Param2", or an empty string if it is not there.
        /// </summary>
        public static string ExtractColumnNameFromRequestParameter(string query, string name)
        {
            if (string.IsNullOrEmpty(query) || string.IsNullOrEmpty(name))
                return string.Empty;
            return HttpUtility.ParseQueryString(query)[name] ?? string.Empty;
        }

        private static bool IsEnclosed(string text, char open, char close)
        {
            return text != null && text.Length > 1 && text[0] == open && text[text.Length - 1] == close;
        }

        private static string GetEnclosed(string text, char open, char close)
        {
            int start = text.IndexOf(open);
            int end = text.LastIndexOf(close);
            return start < 0 || end <= start ? string.Empty : text.Substring(start + 1, end - start - 1);
        }
    }
}
