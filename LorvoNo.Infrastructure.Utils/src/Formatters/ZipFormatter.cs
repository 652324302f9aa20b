namespace LorvoNo.Infrastructure.Utils.Formatters
{
    /// <summary>
    /// Formats a nine-digit ZIP code as "#####-####"; other values, such as a five-digit code,
    /// are returned as they are. Format: "key|mask", as for <see cref="SSNFormatter"/>.
    /// </summary>
    public class ZipFormatter : IFormatter
    {
        #region IFormatter Members
        public string Format(object arg, string format)
        {
            return SSNFormatter.FormatMask(arg, format, "#####-####");
        }
        #endregion
    }
}
