namespace LorvoNo.Infrastructure.Utils.Security
{
    /// <summary>
    /// An object that holds a set of privileges (a principal or a protected part).
    /// </summary>
    public interface IPrivilegeContainer
    {
        /// <summary>
        /// The names of the privileges.
        /// </summary>
        StringSet Privileges { get; }
    }
}
