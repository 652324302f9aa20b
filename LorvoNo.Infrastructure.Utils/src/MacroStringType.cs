namespace LorvoNo.Infrastructure.Utils
{
    /// <summary>
    /// The kind of a macro string.
    /// </summary>
    public enum MacroStringType
    {
        /// <summary>
        /// Not a macro.
        /// </summary>
        None,

        /// <summary>
        /// A date macro, written in square brackets: [...].
        /// </summary>
        Date,

        /// <summary>
        /// A column reference, written in curly braces: {...}.
        /// </summary>
        ColumnReference
    }
}
