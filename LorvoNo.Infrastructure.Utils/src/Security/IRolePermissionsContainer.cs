namespace LorvoNo.Infrastructure.Utils.Security
{
    /// <summary>
    /// The roles that may or may not read and write a resource (see <see cref="RolePermissionsContainer"/>).
    /// </summary>
    public interface IRolePermissionsContainer
    {
    }
}
