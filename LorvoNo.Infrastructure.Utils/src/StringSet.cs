using System.Collections.Generic;

namespace LorvoNo.Infrastructure.Utils
{
    /// <summary>
    /// A set of distinct strings (case-sensitive).
    /// </summary>
    public class StringSet : HashSet<string>
    {
        /// <summary>
        /// Creates an empty set.
        /// </summary>
        public StringSet()
        {
        }

        /// <summary>
        /// Creates a set that holds <paramref name="values"/>.
        /// </summary>
        public StringSet(IEnumerable<string> values)
            : base(values)
        {
        }

        /// <summary>
        /// Splits <paramref name="values"/> at <paramref name="separator"/> and adds each trimmed,
        /// non-empty part as an interned string.
        /// </summary>
        public void AddAndIntern(char separator, string values)
        {
            foreach (string value in values.Split(separator))
            {
                string trimmed = value.Trim();
                if (trimmed.Length > 0)
                    Add(string.Intern(trimmed));
            }
        }
    }
}
