namespace LorvoNo.Infrastructure.Utils.Formatters
{
    /// <summary>
    /// How a context fills the names of a pattern.
    /// </summary>
    public enum FormatMethod
    {
        /// <summary>
        /// The pattern is returned as it is.
        /// </summary>
        None,

        /// <summary>
        /// Names that are not found are formatted as empty text.
        /// </summary>
        Fuzzy,

        /// <summary>
        /// A name that is not found makes the result null.
        /// </summary>
        Exact
    }
}
