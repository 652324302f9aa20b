namespace LorvoNo.Infrastructure.Utils
{
    /// <summary>
    /// General texts of the library.
    /// </summary>
    internal static class GeneralStrings
    {
        /// <summary>
        /// The expression given to <see cref="Reflect.GetMethod{TClass}"/> is no method call.
        /// </summary>
        internal const string NotMethodCallError = "The expression is not a method call.";

        /// <summary>
        /// The expression given to <see cref="Reflect.GetProperty{TClass}"/> is no property access.
        /// </summary>
        internal const string NotPropertyAccessOperatorError = "The expression is not a property access.";

        /// <summary>
        /// {0}: the resource name; {1}: the type whose namespace and assembly were searched.
        /// </summary>
        internal const string ResourceNotFoundError = "The resource '{0}' was not found beside the type '{1}'.";
    }
}
