using System;

namespace LorvoNo.Infrastructure.Utils.Formatters
{
    /// <summary>
    /// Prints a text chosen by the sign of a number.
    /// Format: "key|positive|negative|zero" (parts after the key are optional), by default
    /// "+", "-" and an empty text for zero.
    /// </summary>
    public class SignFormatter : IFormatter
    {
        #region IFormatter Members
        public string Format(object arg, string format)
        {
            // Null, DBNull and empty values print nothing.
            if (StringUtil.IsDBNullOrEmpty(arg))
                return string.Empty;
            string[] texts = { null, "+", "-", string.Empty };
            string[] formats = format.Split('|');
            // As in GenderFormatter, a part that is given replaces the default, even when empty.
            Array.Copy(formats, 1, texts, 1, Math.Min(formats.Length, texts.Length) - 1);
            int sign = Math.Sign(Convert.ToDouble(arg));
            return sign > 0 ? texts[1] : (sign < 0 ? texts[2] : texts[3]);
        }
        #endregion
    }
}
