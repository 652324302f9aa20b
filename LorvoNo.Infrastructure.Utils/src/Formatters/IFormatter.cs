namespace LorvoNo.Infrastructure.Utils.Formatters
{
    /// <summary>
    /// A formatter that <see cref="FormatLibrary"/> serves under a format key.
    /// </summary>
    public interface IFormatter
    {
        /// <summary>
        /// Formats the value; format is the whole format text, key and arguments after '|' included.
        /// </summary>
        string Format(object arg, string format);
    }
}
