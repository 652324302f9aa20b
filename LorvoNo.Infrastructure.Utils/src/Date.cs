using System;

namespace LorvoNo.Infrastructure.Utils
{
    /// <summary>
    /// A date with its time of day, as a date pattern gives it.
    /// </summary>
    public struct Date
    {
        private readonly DateTime value;

        /// <summary>
        /// The given day at midnight.
        /// </summary>
        public Date(int year, int month, int day) : this(new DateTime(year, month, day))
        {
        }

        internal Date(DateTime value)
        {
            this.value = value;
        }

        /// <summary>
        /// Today at midnight.
        /// </summary>
        public static Date Today
        {
            get { return new Date(DateTime.Today); }
        }

        /// <summary>
        /// The current moment.
        /// </summary>
        public static Date Now
        {
            get { return new Date(DateTime.Now); }
        }

        public int Year
        {
            get { return value.Year; }
        }

        public int Month
        {
            get { return value.Month; }
        }

        public int Day
        {
            get { return value.Day; }
        }

        public int Hour
        {
            get { return value.Hour; }
        }

        public int Minute
        {
            get { return value.Minute; }
        }

        public int Second
        {
            get { return value.Second; }
        }

        public DateTime ToDateTime()
        {
            return value;
        }

        /// <summary>
        /// Whether the date is DateTime.MinValue in every part that a pattern of the given type shows.
        /// Only a type that shows the year can tell that limit from an ordinary date.
        /// </summary>
        public bool IsMinDate(DatePatternType type)
        {
            return IsLimit(DateTime.MinValue, type);
        }

        /// <summary>
        /// Whether the date is DateTime.MaxValue in every part that a pattern of the given type shows.
        /// Only a type that shows the year can tell that limit from an ordinary date.
        /// </summary>
        public bool IsMaxDate(DatePatternType type)
        {
            return IsLimit(DateTime.MaxValue, type);
        }

        private bool IsLimit(DateTime limit, DatePatternType type)
        {
            return Shows(type, DatePatternType.Year) && value.Year == limit.Year
                && (!Shows(type, DatePatternType.Month) || value.Month == limit.Month)
                && (!Shows(type, DatePatternType.Day) || value.Day == limit.Day)
                && (!Shows(type, DatePatternType.Hour) || value.Hour == limit.Hour)
                && (!Shows(type, DatePatternType.Minute) || value.Minute == limit.Minute)
                && (!Shows(type, DatePatternType.Second) || value.Second == limit.Second);
        }

        private static bool Shows(DatePatternType type, DatePatternType part)
        {
            return (type & part) == part;
        }
    }
}
