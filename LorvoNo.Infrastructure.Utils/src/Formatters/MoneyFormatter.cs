namespace LorvoNo.Infrastructure.Utils.Formatters
{
    /// <summary>
    /// Formats an amount through <see cref="CurrencyFormatter"/>.
    /// Format: "key|pattern", where the pattern is "c" with optional digits ("c" by default);
    /// any other pattern gives the value's plain text.
    /// </summary>
    public class MoneyFormatter : IFormatter
    {
        #region IFormatter Members
        public string Format(object arg, string format)
        {
            // Null, DBNull and empty values print nothing.
            if (StringUtil.IsDBNullOrEmpty(arg))
                return string.Empty;
            string pattern = format.IndexOf('|') >= 0 ? format.Split('|')[1] : "c";
            return CurrencyFormatter.Format(pattern, arg);
        }
        #endregion
    }
}
