/*
 * Formats dates for display from a string of up to three '|'-separated parts. The parts are the
 * .NET date pattern, the text for a year of 9999 or later, and the text for null or DBNull. Three
 * shared instances cover date, time and date-time. Each one reads its parts from the app setting
 * it is named with, or else from a built-in string. Parts 1 to 3 of a '|' format passed to Format
 * then override them.
 */
using System;
using System.Configuration;

namespace LorvoNo.Infrastructure.Utils.Formatters
{
    /// <summary>
    /// Класс форматирует дату, по дефолту "dd.MM.yyyy"
    /// </summary>
    public class DateFormatter : IFormatter
    {
        private readonly string xtpPattern;
        /// <summary>
        /// Built-in '|' string used when the app setting is missing or empty.
        /// </summary>
        private readonly string dateTimeFormat;
        private DateFormatter(string xtpPattern, string dateTimeFormat)
        {
            this.xtpPattern = xtpPattern;
            this.dateTimeFormat = dateTimeFormat;
        }

        private static readonly int CENTURY_END = 9999;

        #region Formatters, members
        private static readonly string DATE_FORMAT = "dd.MM.yyyy";
        /// <summary>
        /// 24-hour time; this part is passed to string.Format as a .NET custom pattern.
        /// </summary>
        private static readonly string TIME_FORMAT = "HH:mm:ss";
        private static readonly string DATETIME_FORMAT = string.Concat(DATE_FORMAT, ' ', TIME_FORMAT);
        private static readonly string DEFAULT_DATE = "01.01.2000";
        private static readonly string STRING_EMPTY_VALUE = string.Empty;
        private static readonly string DATE_VALUE_KEY = "DefaultDateFormat";
        private static readonly string TIME_VALUE_KEY = "DefaultTimeFormat";
        private static readonly string DATETIME_VALUE_KEY = "DefaultDateTimeFormat";
        #endregion

        #region Default date/time formatters
        // to avoid intricacies with global/applicaiton assembly settings

        private static readonly string DEFAULT_DATE_VALUE =
            DATE_FORMAT + '|' + DEFAULT_DATE + '|' + STRING_EMPTY_VALUE;
        /// <summary>
        /// Static initializers run in textual order, so these composed strings and the instances
        /// below must stay after the constants they use; placed earlier, they would read null.
        /// </summary>
        private static readonly string DEFAULT_TIME_VALUE =
            TIME_FORMAT + '|' + DEFAULT_DATE + '|' + STRING_EMPTY_VALUE;
        private static readonly string DEFAULT_DATETIME_VALUE =
            DATETIME_FORMAT + '|' + DEFAULT_DATE + '|' + STRING_EMPTY_VALUE;

        public static readonly DateFormatter DefaultDateFormatter =
            new DateFormatter(DATE_VALUE_KEY, DEFAULT_DATE_VALUE);
        public static readonly DateFormatter DefaultTimeFormatter =
            new DateFormatter(TIME_VALUE_KEY, DEFAULT_TIME_VALUE);
        public static readonly DateFormatter DefaultDateTimeFormatter =
            new DateFormatter(DATETIME_VALUE_KEY, DEFAULT_DATETIME_VALUE);
        #endregion

        #region IFormatter Members
        public string Format(object arg, string format)
        {
            return DoFormat(arg, format);
        }
        /// <summary>
        /// Формирует строку для отображения даты в UI. 
        /// Если год даты не меньше 9999 - значение по умолчанию 
        /// из настроек приложения ("01.01.2000").
        /// Если дата не введена - "".
        /// Возвращает данные в формате "dd.MM.yyyy".
        /// (формат задаётся в настройках приложения) 
        /// </summary>
        public string FormatDate(object arg)
        {
            // A null format skips the override step, so only the setting or the built-in parts
            // apply.
            return DoFormat(arg, null);
        }

        private string DoFormat(object obj, string format)
        {
            string[] listArr = GetFormat(format);
            if (obj is DateTime)
            {
                // The year check runs before the null check, so any DateTime from year 9999 on
                // prints the default text.
                if (((DateTime)obj).Year >= CENTURY_END)
                    return listArr[1];
            }
            if (StringUtil.IsDBNullOrNull(obj))
            {
                return listArr[2];
            }
            // Other values, including non-DateTime ones, get standard formatting in the current
            // culture; a string argument ignores the pattern.
            return string.Format("{0:" + listArr[0] + "}", obj);
        }
        private string[] GetFormat(string expectedFormat)
        {
            string[] resultFormat = new string[3];
            string format = GetFormat();

            string[] preResultFormat = format.Split('|');
            // A part that is missing or empty in the setting falls back to the date constants,
            // even for the time and date-time instances.
            resultFormat[0] = GetFormatPart(preResultFormat, 0, DATE_FORMAT);
            resultFormat[1] = GetFormatPart(preResultFormat, 1, DEFAULT_DATE);
            resultFormat[2] = GetFormatPart(preResultFormat, 2, STRING_EMPTY_VALUE);

            // Part 0 of a passed format is the library key such as "date", so overrides start at
            // index 1. "date|yyyy-MM-dd||-" changes the pattern and the empty-value text but keeps
            // the max-date text, because its empty part is skipped.
            if (!string.IsNullOrEmpty(expectedFormat) && expectedFormat.IndexOf('|') >= 0)
            {
                preResultFormat = expectedFormat.Split('|');
                resultFormat[0] = GetFormatPart(preResultFormat, 1, resultFormat[0]);
                resultFormat[1] = GetFormatPart(preResultFormat, 2, resultFormat[1]);
                resultFormat[2] = GetFormatPart(preResultFormat, 3, resultFormat[2]);
            }

            return resultFormat;
        }

        private static string GetFormatPart(string[] list, int index, string defaultString)
        {
            return ((list.GetLength(0) > index && !string.IsNullOrEmpty(list[index]))
                ? list[index] : defaultString);
        }

        private string GetFormat()
        {
            string result = ConfigurationManager.AppSettings[xtpPattern];
            return (string.IsNullOrEmpty(result) ? dateTimeFormat : result);
        }
        #endregion
    }
}
