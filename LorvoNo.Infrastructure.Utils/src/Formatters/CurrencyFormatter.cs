/*
 * Formats and parses amounts for "c" patterns with one shared NumberFormatInfo built in the static
 * constructor. That format has no currency symbol and no group separator. It starts from either
 * the current UI culture's number settings or the ru-RU ones, as the NativeCurrencyFormatter app
 * setting selects.
 */
using System;
using System.Configuration;
using System.Globalization;
using System.Text.RegularExpressions;

namespace LorvoNo.Infrastructure.Utils.Formatters
{
	/// <summary>
	/// Make only one instance of NumberFormatInfo.
	/// </summary>
    public class CurrencyFormatter
    {
        private static NumberFormatInfo formatInfo;
        static CurrencyFormatter()
        {
			bool nativeFormatter;
			// A missing or non-boolean setting fails TryParse and selects the ru-RU settings.
			if (!Boolean.TryParse(ConfigurationManager.AppSettings["NativeCurrencyFormatter"], out nativeFormatter))
				nativeFormatter = false;
	
			if (nativeFormatter)
				formatInfo = CultureInfo.CurrentUICulture.NumberFormat.Clone() as NumberFormatInfo;
			else
				formatInfo = CultureInfo.CreateSpecificCulture("ru-RU").NumberFormat;

            // With the symbol and group separator emptied, 1234.5 under "c2" with ru-RU settings
            // prints "1234,50", and -1234.5 prints "-1234,50".
            formatInfo.CurrencySymbol = String.Empty;

            formatInfo.CurrencyGroupSeparator = String.Empty;
            formatInfo.CurrencyPositivePattern = 1; // без пробела после суммы
            formatInfo.CurrencyNegativePattern = 1; // дефис в первой позиции
        }
        public static bool SupportedFormat(string format)
        {
            // Only lower-case "c" with optional digits matches: "c" and "c2" do, "C2" and null do
            // not, and unmatched patterns are printed with Convert.ToString.
            return (format != null && Regex.IsMatch(format, "^c[\\d]*$"));
        }
        public static string Format(string pattern, object arg)
        {
            if (SupportedFormat(pattern))
            {
                return String.Format(formatInfo, XtpToPattern(pattern), arg);
            }
            return Convert.ToString(arg);
        }
        public static object GetValue(string pattern, object text)
        {
            if (!SupportedFormat(pattern))
            {
                return text;
            }
            decimal result;
            // This parses with formatInfo, as Format writes the amount.
            if (decimal.TryParse(Convert.ToString(text), NumberStyles.Currency, formatInfo, out result))
            {
                return result;
            }
            return text;
        }
        private static string XtpToPattern(string format)
        {
            return "{0:" + format + "}";
        }
    }
}
