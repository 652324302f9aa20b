using System.Text;

namespace LorvoNo.Infrastructure.Utils.Formatters
{
    /// <summary>
    /// Formats a social security number with a digit mask, by default "###-##-####".
    /// Format: "key|mask" (the mask is optional); each '#' of the mask takes the next digit of
    /// the value, other characters are copied. A value whose digit count does not match the
    /// mask is returned as it is.
    /// </summary>
    public class SSNFormatter : IFormatter
    {
        #region IFormatter Members
        public string Format(object arg, string format)
        {
            return FormatMask(arg, format, "###-##-####");
        }
        #endregion

        internal static string FormatMask(object arg, string format, string defaultMask)
        {
            // Null, DBNull and empty values print nothing.
            if (StringUtil.IsDBNullOrEmpty(arg))
                return string.Empty;
            string mask = format.IndexOf('|') >= 0 ? format.Split('|')[1] : defaultMask;
            string text = arg.ToString();
            StringBuilder digits = new StringBuilder();
            foreach (char c in text)
            {
                if (char.IsDigit(c))
                    digits.Append(c);
            }
            if (digits.Length != mask.Split('#').Length - 1)
                return text;
            StringBuilder result = new StringBuilder(mask.Length);
            int next = 0;
            foreach (char c in mask)
            {
                result.Append(c == '#' ? digits[next++] : c);
            }
            return result.ToString();
        }
    }
}
