using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace LorvoNo.Infrastructure.Utils
{
    /// <summary>
    /// An interval of whole numbers from Start to End, both included; it is reversed when Start is
    /// greater than End.
    /// </summary>
    public class IntInterval
    {
        /// <summary>
        /// A number with its sign; a '-' or '+' right after a digit separates two numbers.
        /// </summary>
        private static readonly Regex numberRegex = new Regex(@"(?<![0-9])[+-]?[0-9]+|[0-9]+");
        private readonly int baseValue;
        private int start;
        private int end;

        /// <summary>
        /// The interval 0..0, whose texts give plain numbers.
        /// </summary>
        public IntInterval() : this(0)
        {
        }

        /// <summary>
        /// The interval of the one value, which is also the base that the numbers of a parsed text
        /// are added to.
        /// </summary>
        public IntInterval(int baseValue) : this(baseValue, baseValue)
        {
            this.baseValue = baseValue;
        }

        public IntInterval(int start, int end)
        {
            this.start = start;
            this.end = end;
        }

        public int Start
        {
            get { return start; }
        }

        public int End
        {
            get { return end; }
        }

        /// <summary>
        /// The count of numbers in the interval.
        /// </summary>
        public int Size
        {
            get { return Math.Abs(end - start) + 1; }
        }

        public bool Reversed
        {
            get { return start > end; }
        }

        /// <summary>
        /// Moves the nearer end out to the value where it lies outside, keeping the direction.
        /// </summary>
        public void ExpandToInclude(int value)
        {
            if (Reversed ? value > start : value < start)
                start = value;
            else if (Reversed ? value < end : value > end)
                end = value;
        }

        /// <summary>
        /// Sets the interval to span the lowest to the highest of the numbers in a text such as
        /// "1995,2007-2010" or "-100:+10", each added to the base value.
        /// </summary>
        public void Parse(string text)
        {
            bool first = true;
            foreach (Match match in numberRegex.Matches(text))
            {
                int value = baseValue + int.Parse(match.Value, CultureInfo.InvariantCulture);
                if (first)
                    start = end = value;
                else
                    ExpandToInclude(value);
                first = false;
            }
        }

        /// <summary>
        /// The numbers of the interval as text, from Start to End.
        /// </summary>
        public string[] GetNames()
        {
            string[] names = new string[Size];
            int step = Reversed ? -1 : 1;
            for (int i = 0; i < names.Length; i++)
                names[i] = (start + i * step).ToString(CultureInfo.InvariantCulture);
            return names;
        }
    }
}
