namespace LorvoNo.Infrastructure.Utils
{
    /// <summary>
    /// An ordered list of distinct strings, each stored under itself.
    /// </summary>
    public class StringHashedList : HashedList
    {
        /// <summary>
        /// Adds <paramref name="value"/> and returns the list.
        /// </summary>
        public StringHashedList Add(string value)
        {
            Add(value, value);
            return this;
        }
    }
}
