/*
 * Stores a named set of role lists for a resource: the roles allowed and denied for reading and
 * for writing. It only holds the lists and decides no access itself, and callers fill them through
 * the StringSet getters.
 */
namespace LorvoNo.Infrastructure.Utils.Security
{
    /// <summary>
    /// 基于角色的一套权限设置。
    /// </summary>
    public class RolePermissionsContainer : IRolePermissionsContainer
    {
        #region Fields

        /// <summary>
        /// Shared by all callers through Default. Its lists are mutable, so adding or removing
        /// roles changes the default for everyone.
        /// </summary>
        private static RolePermissionsContainer _default;

        /// <summary>
        /// Readonly fixes only which set instance each field holds; the sets' contents change
        /// through the getters.
        /// </summary>
        private readonly StringSet _allowRead;
        private readonly StringSet _allowWrite;
        private readonly StringSet _denyRead;
        private readonly StringSet _denyWrite;
        private readonly string _name;

        static RolePermissionsContainer()
        {
            // Default has an empty name and grants read and write to RoleSet.Everyone, with both
            // deny lists empty.
            _default = new RolePermissionsContainer(string.Empty);
            _default.AllowRead.Add(RoleSet.Everyone);
            _default.AllowWrite.Add(RoleSet.Everyone);
        }

        /// <summary>
        /// 初始化一个类型 <see cref="RolePermissionsContainer"/> 的新实例。
        /// </summary>
        /// <param name="name">该权限设置的名称。</param>
        public RolePermissionsContainer(string name)
        {
            // The name is stored as given, null included, and all four lists start empty.
            _name = name;
            _allowRead = new StringSet();
            _allowWrite = new StringSet();
            _denyRead = new StringSet();
            _denyWrite = new StringSet();
        }

        #endregion

        #region Properties

        /// <summary>
        /// 默认权限集合，全部可读可写。
        /// </summary>
        public static RolePermissionsContainer Default
        {
            get { return _default; }
        }

        /// <summary>
        /// 该权限设置的名称，可以是资源名称等。
        /// </summary>
        public string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// 允许读该资源的角色列表。
        /// </summary>
        public StringSet AllowRead
        {
            get { return _allowRead; }
        }

        /// <summary>
        /// 允许写该资源的角色列表。
        /// </summary>
        public StringSet AllowWrite
        {
            get { return _allowWrite; }
        }

        /// <summary>
        /// 拒绝读该资源的角色列表。
        /// </summary>
        public StringSet DenyRead
        {
            get { return _denyRead; }
        }

        /// <summary>
        /// 拒绝写该资源的角色列表。
        /// </summary>
        public StringSet DenyWrite
        {
            get { return _denyWrite; }
        }

        #endregion
    }
}
