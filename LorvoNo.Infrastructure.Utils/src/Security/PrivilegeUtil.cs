using System;
using System.Linq;
using System.Security.Principal;

namespace LorvoNo.Infrastructure.Utils.Security
{
    /// <summary>
    /// Privilege相关的辅助操作。
    /// </summary>
    public static class PrivilegeUtil
    {
        /// <summary>
        /// 表示所有权限。
        /// </summary>
        public const string All = "All";

        /// <summary>
        /// 当前用户提供者。
        /// </summary>
        private static ICurrentUserProvider provider = new HttpCurrentUserProvider();

        /// <summary>
        /// Get or set the current user provider.
        /// </summary>
        public static ICurrentUserProvider CurrentUserProvider
        {
            get { return PrivilegeUtil.provider; }
            // The provider is static and shared by the whole process, so setting it changes the
            // user lookup for every caller. Null is rejected so lookups never dereference a null
            // provider.
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                PrivilegeUtil.provider = value;
            }
        }

        /// <summary>
        /// 从逗号分隔的权限字符串创建新的 PrivilegeContainer 实例。
        /// </summary>
        /// <param name="commaSeparatedPrivileges">逗号分隔的权限字符串。</param>
        /// <returns>
        /// 新的 PrivilegeContainer 实例，如果没有权限信息则返回 null。
        /// </returns>
        public static PrivilegeContainer FromCommaSeparatedList(string commaSeparatedPrivileges)
        {
            // A null, empty or whitespace-only list gives null, which UserHasPrivileges treats as
            // requiring nothing.
            if (!StringUtil.IsNullOrEmptyTrimmed(commaSeparatedPrivileges))
            {
                return new PrivilegeContainer(commaSeparatedPrivileges);
            }

            return null;
        }

        /// <summary>
        /// 判断当前用户是否拥有满足所需权限要求的权限集合。
        /// </summary>
        /// <param name="privileges">需要的权限集合。</param>
        /// <returns>如果当前用户拥有满足该权限的角色返回 true, 否则返回 false 。</returns>
        public static bool UserHasPrivileges(PrivilegeContainer privileges)
        {
            // This overload exists so that a PrivilegeContainer argument resolves without
            // ambiguity. It uses whichever provider is current at call time.
            return UserHasPrivileges(CurrentUserProvider.CurrentUser, privileges);
        }

        /// <summary>
        /// 判断当前用户是否拥有满足所需权限要求的权限集合。
        /// </summary>
        /// <param name="privileges">需要的权限集合。</param>
        /// <returns>如果当前用户拥有满足该权限的角色返回 true, 否则返回 false 。</returns>
        public static bool UserHasPrivileges(IPrivilegeContainer privileges)
        {
            return UserHasPrivileges(CurrentUserProvider.CurrentUser, privileges);
        }

        /// <summary>
        /// 判断指定用户是否拥有满足所需权限要求的权限集合。
        /// </summary>
        /// <param name="user">指定用户实例。</param>
        /// <param name="privileges">需要的权限集合。</param>
        /// <returns>如果指定用户拥有满足该权限的角色返回 true, 否则返回 false 。</returns>
        public static bool UserHasPrivileges(IPrincipal user, PrivilegeContainer privileges)
        {
            // The cast selects the IPrivilegeContainer overload. Without it this call would
            // resolve to this same method and recurse.
            return UserHasPrivileges(user, (IPrivilegeContainer)privileges);
        }

        /// <summary>
        /// 判断当指定用户是否拥有满足所需权限要求的权限集合。
        /// </summary>
        /// <param name="user">指定用户实例。</param>
        /// <param name="privileges">需要的权限集合。</param>
        /// <returns>如果指定用户拥有满足该权限的角色返回 true, 否则返回 false 。</returns>
        public static bool UserHasPrivileges(IPrincipal user, IPrivilegeContainer privileges)
        {
            // anyone can access no privilege(empty or null) modules,
            // or * privileged modules
            if (privileges == null
                || privileges.Privileges.Count == 0
                || privileges.Privileges.Contains(PrivilegeUtil.All))
                return true;

            // any user need privilege but not logged in, fail
            if (user == null || !user.Identity.IsAuthenticated)
                return false;

            // if it's not an PrivilegeContainer, then assume that
            // it has all user privileges, and there's not any sub
            // protections(all inheriates). You get permission because
            // you're in somewhere we belive that nothing will go wrong.
            // Including login.
            IPrivilegeContainer container = user as IPrivilegeContainer;
            // Any authenticated principal that does not carry privileges is granted access.
            if (container == null) return true;

            // does it has any intersection?
            return PrivilegeUtil.Intersected(container, privileges);
        }

        /// <summary>
        /// 检查当了两个权限集合是否具有相同的权限。只要其中一个容器
        /// 的权限中有 <see cref="PrivilegeUtil.All"/>
        /// 就认为总是具有相同的权限。
        /// </summary>
        /// <param name="container1">权限集合 1 .</param>
        /// <param name="container2">权限集合 2 .</param>
        /// <returns>如果两个权限集合有相同的权限返回 true , 否则返回 false 。</returns>
        public static bool Intersected(IPrivilegeContainer container1, IPrivilegeContainer container2)
        {
            // Null containers throw, but empty privilege sets are allowed and handled below.
            if (container1 == null)
                throw new ArgumentNullException("container1");
            if (container2 == null)
                throw new ArgumentNullException("container2");

            StringSet set1 = container1.Privileges;
            StringSet set2 = container2.Privileges;

            // All is checked before the empty check, so a container whose only entry is All still
            // matches an empty set.
            if (set1.Contains(PrivilegeUtil.All) ||
                set2.Contains(PrivilegeUtil.All))
                return true;

            if (set1.Count == 0 || set2.Count == 0) return false;

            // The result does not depend on the order, since intersection is symmetric. As called,
            // this iterates the larger set and probes the smaller one.
            if (set1.Count <= set2.Count)
                return IsIntersected(set2, set1);
            else
                return IsIntersected(set1, set2);
        }

        /// <summary>
        /// 判断 set1 与 set2 是否有交集。
        /// </summary>
        /// <param name="set1">第一个值的集合。</param>
        /// <param name="set2">第二个值的集合。</param>
        /// <returns>
        ///     <c>true</c> 有交集；
        ///     <c>false</c> 无交集。
        /// </returns>
        private static bool IsIntersected(StringSet set1, StringSet set2)
        {
            // Stops at the first common value.
            foreach (string value in set1)
            {
                if (set2.Contains(value))
                    return true;
            }
            return false;
        }
    }
}
