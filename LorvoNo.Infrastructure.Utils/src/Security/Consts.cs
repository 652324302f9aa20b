namespace LorvoNo.Infrastructure.Utils.Security
{
    /// <summary>
    /// Names of the built-in privileges.
    /// </summary>
    public static class Consts
    {
        /// <summary>
        /// The privilege to go on past errors in code; <see cref="PrivilegeContainer.Default"/> holds it.
        /// </summary>
        public const string IgnoreCodeErrorsPrivilege = "IgnoreCodeErrors";
    }
}
