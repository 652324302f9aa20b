/*
 * Returns the principal of the current HTTP request, or the thread's principal when no HTTP
 * context exists, such as outside a web request.
 */
using System.Security.Principal;
using System.Web;
using System.Threading;

namespace LorvoNo.Infrastructure.Utils.Security
{
    /// <summary>
    /// 当前用户提供者。
    /// </summary>
    public class HttpCurrentUserProvider : ICurrentUserProvider
    {
        #region ICurrentUserProvider 成员

        /// <summary>
        /// 获取当前用户。
        /// </summary>
        public IPrincipal CurrentUser
        {
            get
            {
                if (HttpContext.Current == null)
                    return Thread.CurrentPrincipal;
                else
                    return HttpContext.Current.User;
            }
        }

        #endregion
    }
}
