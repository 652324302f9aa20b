/*
 * Turns a DateTime into a Julian day number or fractional Julian day, or into the Dublin variants
 * offset by 2415020 days. It uses integer calendar arithmetic and does no time zone handling.
 * Format picks the variant from the text after '!'; a failure is logged and the raw value's string
 * returned.
 */
using System;
using System.Reflection;
using log4net;

namespace LorvoNo.Infrastructure.Utils.Formatters
{
    public class JulianDateFormatter : IFormatter
    {
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region Conversions
        public static decimal ToJulianDay(DateTime dateTime)
        {
            decimal jdn = ToJulianDayNumber(dateTime);
            // Julian days start at noon: at 06:00 the hour term is (6 - 12)/24 = -0.25, and 18:30
            // adds 0.25 + 30/1440 ≈ 0.2708. Decimal division keeps these fractions.
            return
                jdn + (dateTime.Hour - new decimal(12))/24 + dateTime.Minute*1/new decimal(1440) +
                dateTime.Second*1/new decimal(86400);
        }
        /// <summary>
        /// Converts to Julian day number.
        /// </summary>
        /// <remarks>
        /// From http://mathforum.org/library/drmath/view/51907.html
        /// </remarks>
        /// <param name="d">Date.</param>
        /// <returns>Julian day number.</returns>
        public static int ToJulianDayNumber(DateTime d)
        {
            // a is 1 for January and February and 0 otherwise, so those months count as months 10
            // and 11 of the previous year. March gives m = 0, which lets (153*m + 2)/5 count the
            // days before each month by integer division.
            int a = (14 - d.Month)/12;
            int y = d.Year + 4800 - a;
            int m = d.Month + 12*a - 3;

            return
                d.Day + (153*m + 2)/5 + 365*y + y/4 - y/100 + y/400 -
                32045;
        }
        // The Dublin Julian chronological plan
        public static int ToDublinJulianDayNumber(DateTime d)
        {
            return ToJulianDayNumber(d) - 2415020;
        }
        public static decimal ToDublinJulianDay(DateTime d)
        {
            return ToJulianDay(d) - new decimal(2415020);
        }
        #endregion

        #region IFormatter Members
        public string Format(object arg, string format)
        {
            try
            {
                if (arg is DateTime)
                {
                    return Format((DateTime)arg, StringUtil.SubstringAfter(format, "!"));
                }
                // Non-DateTime values, null and DBNull included, print as an empty string.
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
            // Variant names are trimmed and compared upper-case, so "djd" works, and no variant
            // means JDN.
            format = (string.IsNullOrEmpty(format) ? "JDN" : format).Trim().ToUpperInvariant();
            if (format == "JDN")
                return String.Format("{0}", ToJulianDayNumber(d));
            if (format == "JD")
                return String.Format("{0:########.0########}", ToJulianDay(d));
            if (format == "DJDN")
                return String.Format("{0}", ToDublinJulianDayNumber(d));
            if (format == "DJD")
                return String.Format("{0:########.0########}", ToDublinJulianDay(d));
            throw new InvalidOperationException(
                "Unrecognized format \"" + format + "\", expected one of \"JDN\", \"JD\", \"DJDN\", \"DJD\".");
        }
        #endregion
    }
}
