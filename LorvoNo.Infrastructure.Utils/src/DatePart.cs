using System;

namespace LorvoNo.Infrastructure.Utils
{
    /// <summary>
    /// One part of a date format such as dd/mm/yyyy hh:mi:ss: its text and the date part it shows.
    /// </summary>
    public class DatePart
    {
        private readonly DatePatternType partType;

        public DatePart(string pattern, DatePatternType partType)
        {
            this.partType = partType;
        }

        public DatePatternType PartType
        {
            get { return partType; }
        }

        /// <summary>
        /// Reads the parts of a date format, in any case: dd, mm, yy or yyyy, hh, mi and ss.
        /// </summary>
        /// <exception cref="ArgumentException">A part is none of these.</exception>
        public static DatePartCollection GetDateParts(string format)
        {
            DatePartCollection parts = new DatePartCollection(DatePartCollection.FindSeparator(format));
            foreach (string part in DatePartCollection.Split(format, parts.Separator))
                parts.Add(new DatePart(part, GetPartType(part)));
            return parts;
        }

        private static DatePatternType GetPartType(string part)
        {
            switch (part.ToLowerInvariant())
            {
                case "yy":
                case "yyyy": return DatePatternType.Year;
                case "mm": return DatePatternType.Month;
                case "dd": return DatePatternType.Day;
                case "hh": return DatePatternType.Hour;
                case "mi": return DatePatternType.Minute;
                case "ss": return DatePatternType.Second;
                default: throw new ArgumentException("Unknown date part: " + part, "format");
            }
        }
    }
}
