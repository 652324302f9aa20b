namespace LorvoNo.Infrastructure.Utils
{
    /// <summary>
    /// Texts of the library's messages.
    /// </summary>
    internal static class Messages
    {
        /// <summary>
        /// {0}: the path walked so far; {1}: the vertex reached again.
        /// </summary>
        internal const string ExceptionDependingOnTheVertexRecursively = "The path '{0}' depends on the vertex '{1}' recursively.";

        /// <summary>
        /// {0}: the undefined vertex; {1}: the vertex that depends on it.
        /// </summary>
        internal const string ExceptionUndefinedVertexReferenced = "The vertex '{0}' that '{1}' depends on is not in the graph.";

        /// <summary>
        /// A value that may not be null was set to null.
        /// </summary>
        internal const string ExceptionSettingNullValue = "The value cannot be set to null.";

        /// <summary>
        /// Separates the vertex names of a dependency path.
        /// </summary>
        internal const string TraceSeparator = " -> ";
    }
}
