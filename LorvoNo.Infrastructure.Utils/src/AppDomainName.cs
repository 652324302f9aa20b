using System;

namespace LorvoNo.Infrastructure.Utils
{
    /// <summary>
    /// Encapsules unified application domain name.
    /// </summary>
    public class AppDomainName
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AppDomainName"/> class.
        /// </summary>
        public AppDomainName()
        {}

        /// <summary>
        /// Converts current app domain name to human-readable text.
        /// </summary>
        /// <returns>A <see cref="string"/> that represents the current <see cref="AppDomainName"/>.</returns>
        public override string ToString()
        {
            // This is read on every call, so it names the domain the calling code is running in at
            // that moment.
            return AppDomain.CurrentDomain.FriendlyName;
        }
    }
}
