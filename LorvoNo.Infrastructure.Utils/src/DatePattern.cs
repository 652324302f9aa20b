using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace LorvoNo.Infrastructure.Utils
{
    /// <summary>
    /// A symbolic date such as {date:today}, moved by the steps that follow its name, left to right:
    /// a signed amount of years (y), months (M), days (d), hours (h), minutes (m) or seconds (s), or
    /// fmd, lmd, fyd and lyd for the first or last day of the month or year: {date:today:-1y:2d:fmd}.
    /// The names are today, yesterday, tomorrow, startOfCurrentYear (all at midnight) and currentMonth
    /// (the current moment). Each pattern resolves its dates against the moment it was created, so the
    /// dates that one pattern gives agree with each other.
    /// </summary>
    public class DatePattern
    {
        private const string Prefix = "{date:";
        private static readonly Regex stepRegex = new Regex(@"^([+-]?[0-9]+)([yMdhms])$");
        private readonly DateTime now = DateTime.Now;

        public DatePattern(string pattern)
        {
        }

        /// <summary>
        /// Resolves a symbolic date.
        /// </summary>
        /// <exception cref="ArgumentException">The text is no symbolic date, or names an unknown date or step.</exception>
        public Date GetDate(string value)
        {
            if (value == null || !value.StartsWith(Prefix, StringComparison.Ordinal) || !value.EndsWith("}", StringComparison.Ordinal))
                throw new ArgumentException("Not a symbolic date: " + value, "value");

            string[] parts = value.Substring(Prefix.Length, value.Length - Prefix.Length - 1).Split(':');
            DateTime date = GetNamedDate(parts[0]);
            for (int i = 1; i < parts.Length; i++)
                date = Move(date, parts[i]);
            return new Date(date);
        }

        private DateTime GetNamedDate(string name)
        {
            switch (name)
            {
                case "today": return now.Date;
                case "yesterday": return now.Date.AddDays(-1);
                case "tomorrow": return now.Date.AddDays(1);
                case "startOfCurrentYear": return DateUtil.GetFirstDayOfYear(now);
                case "currentMonth": return now;
                default: throw new ArgumentException("Unknown symbolic date: " + name, "value");
            }
        }

        private static DateTime Move(DateTime date, string step)
        {
            switch (step)
            {
                case "fmd": return DateUtil.GetFirstDayOfMonth(date);
                case "lmd": return DateUtil.GetLastDayOfMonth(date);
                case "fyd": return DateUtil.GetFirstDayOfYear(date);
                case "lyd": return DateUtil.GetLastDayOfYear(date);
            }

            Match match = stepRegex.Match(step);
            if (!match.Success)
                throw new ArgumentException("Unknown date step: " + step, "value");

            int amount = int.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture);
            switch (match.Groups[2].Value)
            {
                case "y": return date.AddYears(amount);
                case "M": return date.AddMonths(amount);
                case "d": return date.AddDays(amount);
                case "h": return date.AddHours(amount);
                case "m": return date.AddMinutes(amount);
                default: return date.AddSeconds(amount);
            }
        }
    }
}
