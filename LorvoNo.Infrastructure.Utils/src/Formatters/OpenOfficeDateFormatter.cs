/*
 * Prints a DateTime as a fractional day count derived from the Dublin Julian day, with the variant
 * after '!' choosing the offset; errors are logged and the raw value's string returned.
 */
using System;
using System.Reflection;
using log4net;

namespace LorvoNo.Infrastructure.Utils.Formatters
{
    public class OpenOfficeDateFormatter : IFormatter
    {
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region IFormatter Members
        public string Format(object arg, string format)
        {
            try
            {
                if (arg is DateTime)
                {
                    return Format((DateTime)arg, StringUtil.SubstringAfter(format, "!"));
                }
                // Non-DateTime values print as an empty string.
                return string.Empty;
            }
            catch (Exception e)
            {
                if (logger.IsErrorEnabled)
                    logger.Error("Error formatting argument \"" + arg + "\".", e);
                return Convert.ToString(arg);
            }
        }

        public string Format(DateTime d, string format)
        {
            format = (string.IsNullOrEmpty(format) ? "midnight" : format).Trim().ToLowerInvariant();
            if (format == "midnight")
                return String.Format("{0:########.0########}", JulianDateFormatter.ToDublinJulianDay(d) + 1.5m);
            if (format == "local")
                return String.Format("{0:########.0########}", JulianDateFormatter.ToDublinJulianDay(d) - 0.5m);
            throw new InvalidOperationException(
                "Unrecognized format \"" + format + "\", expected one of 'midnight', 'local'.");
        }
        #endregion
    }
}
