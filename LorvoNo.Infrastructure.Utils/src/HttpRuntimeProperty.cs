using System.Web;

namespace LorvoNo.Infrastructure.Utils
{
    /// <summary>
    /// Base of the values that are read from the current HTTP request when they are printed.
    /// </summary>
    public abstract class HttpRuntimeProperty
    {
        /// <summary>
        /// True when the code runs inside an HTTP request.
        /// </summary>
        protected static bool HasRequest
        {
            get
            {
                try
                {
                    return HttpContext.Current != null && HttpContext.Current.Request != null;
                }
                catch (HttpException)
                {
                    // The request is not available in this context (for example at application start).
                    return false;
                }
            }
        }
    }
}
