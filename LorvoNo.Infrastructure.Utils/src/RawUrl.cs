/*
 * Exposes the current HTTP request's raw URL through ToString, giving null when the base class
 * reports no request.
 */
using System.Web;

namespace LorvoNo.Infrastructure.Utils
{
    /// <summary>
    /// 当前请求的原始URL。
    /// </summary>
    public class RawUrl : HttpRuntimeProperty
    {
        /// <summary>
        /// 返回当前请求的原始URL，没有请求时返回null。
        /// </summary>
        public override string ToString()
        {
            return HasRequest ? HttpContext.Current.Request.RawUrl : null;
        }
    }
}
