namespace LorvoNo.Infrastructure.Utils.Security
{
    /// <summary>
    /// Names of the built-in roles.
    /// </summary>
    public static class RoleSet
    {
        /// <summary>
        /// The role every user is in.
        /// </summary>
        public const string Everyone = "Everyone";
    }
}
