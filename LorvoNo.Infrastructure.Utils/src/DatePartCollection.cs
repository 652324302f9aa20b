using System;
using System.Collections.ObjectModel;

namespace LorvoNo.Infrastructure.Utils
{
    /// <summary>
    /// The parts of a date format, with the separator between its date parts.
    /// </summary>
    public class DatePartCollection : Collection<DatePart>
    {
        /// <summary>
        /// The characters accepted between the parts of a date: slash, hyphen and dot.
        /// </summary>
        private static readonly char[] dateSeparators = new char[] { '/', '-', '.' };

        private readonly char separator;

        public DatePartCollection(char separator)
        {
            this.separator = separator;
        }

        /// <summary>
        /// The character between the date parts.
        /// </summary>
        public char Separator
        {
            get { return separator; }
        }

        /// <summary>
        /// The part of the given type.
        /// </summary>
        /// <exception cref="IndexOutOfRangeException">No part has that type.</exception>
        public DatePart this[DatePatternType partType]
        {
            get
            {
                DatePart part = Find(partType);
                if (part == null)
                    throw new IndexOutOfRangeException("No date part of type " + partType);
                return part;
            }
        }

        /// <summary>
        /// Whether a part has exactly the given type.
        /// </summary>
        public bool Contains(DatePatternType partType)
        {
            return Find(partType) != null;
        }

        /// <summary>
        /// Splits a date format into its parts at the given date separator, the time separator ':'
        /// and the space between date and time.
        /// </summary>
        public static string[] Split(string format, char separator)
        {
            return format.Split(new char[] { separator, ':', ' ' }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// The first date separator in a date format, or a slash where it has none.
        /// </summary>
        internal static char FindSeparator(string format)
        {
            int index = format.IndexOfAny(dateSeparators);
            return index < 0 ? dateSeparators[0] : format[index];
        }

        private DatePart Find(DatePatternType partType)
        {
            foreach (DatePart part in this)
            {
                if (part.PartType == partType)
                    return part;
            }
            return null;
        }
    }
}
