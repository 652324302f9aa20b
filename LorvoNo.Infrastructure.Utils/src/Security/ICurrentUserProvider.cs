using System.Security.Principal;

namespace LorvoNo.Infrastructure.Utils.Security
{
    /// <summary>
    /// 当前用户提供者接口。
    /// </summary>
    public interface ICurrentUserProvider
    {
        /// <summary>
        /// 获取当前用户。
        /// </summary>
        IPrincipal CurrentUser { get; }
    }
}
