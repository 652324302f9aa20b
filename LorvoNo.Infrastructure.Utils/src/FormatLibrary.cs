/*
 * Routes composite-format placeholders to named formatters. A single shared default instance
 * registers each formatter under a short key. When it is passed as the provider to String.Format,
 * it hands itself back as the ICustomFormatter, so every placeholder reaches Format(format, arg,
 * provider). That method looks up the key part of the placeholder's format and either delegates to
 * a registered formatter or falls back to ordinary .NET formatting. FormatValue wraps a bare
 * pattern in a placeholder and picks the provider.
 */
using System;
using System.Collections;
using System.Globalization;
using LorvoNo.Infrastructure.Utils.Formatters;
using LorvoNo.Infrastructure.Utils.Formatters.Spelling;
using log4net;

namespace LorvoNo.Infrastructure.Utils
{
    /// <summary>
    /// Maps format keys to formatters. Anything after the first '|' in a format is an argument for
    /// that formatter, so "gender|M|F" is looked up under "gender"; a '!' starts a variant, so
    /// "julian!DJD" is looked up under "julian".
    /// </summary>
    public class FormatLibrary : ICustomFormatter, IFormatProvider
    {
        private static readonly FormatLibrary defaultInstance;
        private readonly Hashtable lib;
        private static readonly char[] keyEnds = { '|', '!' };

        static FormatLibrary()
        {
            defaultInstance = new FormatLibrary();
        }

        /// <summary>
        /// Protected so derived libraries can reuse the map; the Hashtable matches keys
        /// case-sensitively, so "SSN" is found and "ssn" is not.
        /// </summary>
        protected FormatLibrary()
        {
            lib = new Hashtable();
            lib.Add("SSN", new SSNFormatter());
            lib.Add("zip", new ZipFormatter());
            lib.Add("money", new MoneyFormatter());
            lib.Add("date", DateFormatter.DefaultDateFormatter);
            lib.Add("time", DateFormatter.DefaultTimeFormatter);
            lib.Add("dateTime", DateFormatter.DefaultDateTimeFormatter);
            lib.Add("gender", new GenderFormatter());
            lib.Add("sign", new SignFormatter());
            lib.Add("spell", new SpellingFormatter());
            lib.Add("julian", new JulianDateFormatter());
            lib.Add("oo", new OpenOfficeDateFormatter());
        }

        #region DefaultInstance

        public static FormatLibrary Default
        {
            get
            {
                return defaultInstance;
            }
        }

        public static string Format(string format, params object[] args)
        {
            return String.Format(defaultInstance, format, args);
        }
        public static string FormatValue(string pattern, object value)
        {
            IFormatProvider provider = null;
            // Example: "gender|M|F" becomes "{0:gender|M|F}" with this library as provider. "N2"
            // is not a key, so it becomes "{0:N2}" with a null provider and the current culture
            // formats it. In design mode a registered pattern is dropped and the plain value is
            // shown.
            if (String.IsNullOrEmpty(pattern))
            {
                pattern = "{0}";
            }
            else if (Default.IsRecognizable(pattern))
            {
                if (RunningModeDetector.RunningMode == RunningMode.Design)
                {
                    pattern = "{0}";
                }
                else
                {
                    provider = Default;
                    pattern = "{0:" + pattern + "}";
                }
            }
            else
            {
                pattern = "{0:" + pattern + "}";
            }
            return String.Format(provider, pattern, value);
        }
        #endregion

        #region IFormatProvider Members

        public object GetFormat(Type formatType)
        {
            // Returning this only for ICustomFormatter makes String.Format call back into Format;
            // any other requested type gets null.
            if (formatType == typeof(ICustomFormatter))
            {
                return this;
            }
            return null;
        }

        #endregion


        #region ICustomFormatter Members

        public virtual bool IsRecognizable(string format)
        {
            // Only the key part decides, so "julian!anything" counts as recognised even if the
            // formatter later rejects the variant.
            return lib.Contains(ProcessFormat(format));
        }
        protected virtual object GetFormatter(string format)
        {
            return lib[ProcessFormat(format)];
        }
        private static string ProcessFormat(string format)
        {
            string result = format;
            // Only the part before the first '|' or '!' is the lookup key; the full string is still
            // handed to the formatter, which reads its arguments and its '!' variant from it.
            if (format.IndexOfAny(keyEnds) >= 0)
            {
                result = format.Substring(0, format.IndexOfAny(keyEnds));
            }
            return result;
        }
        public string Format(string format, object arg, IFormatProvider provider)
        {
            // String.Format calls a custom formatter for placeholders with no format too, so this
            // branch prints null and DBNull as empty and anything else through ToString.
            if (String.IsNullOrEmpty(format))
            {
                if (StringUtil.IsDBNullOrNull(arg))
                {
                    return String.Empty;
                }
                return arg.ToString();
            }
            object libItem = GetFormatter(format);
            if (libItem == null)
            {
                // Unregistered formats such as "N2" or "dd.MM.yyyy" go to standard formatting.
                return DoFormat(arg, format, provider);
            }
            // отформатировать с помощью этого...
            IFormatter formatter = libItem as IFormatter;
            if (formatter != null)
            {
                // The formatter receives the full format string, arguments and variant included.
                return formatter.Format(arg, format);
            }
            string stringFormat = libItem as string;
            if (stringFormat != null)
            {
                return DoFormat(arg, stringFormat, provider);
            }
            throw new InvalidOperationException("Error formatting argument, unknown format type.");
        }
        private static string DoFormat(object arg, string format, IFormatProvider provider)
        {
            // When reached through String.Format with this library, provider is this instance, so
            // IFormattable values use the current UI culture rather than the library.
            if (provider == null || provider is FormatLibrary)
            {
                if (arg is IFormattable)
                {
                    return ((IFormattable)arg).ToString(format, CultureInfo.CurrentUICulture);
                }
                // A null arg gives an empty string, as standard formatting does.
                return Convert.ToString(arg);
            }
            if (arg is IFormattable)
            {
                return ((IFormattable)arg).ToString(format, provider);
            }
            return String.Format(provider, "{0:" + format + "}", arg);
        }
        #endregion
    }
}
