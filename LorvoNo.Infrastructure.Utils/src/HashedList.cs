using System;

namespace LorvoNo.Infrastructure.Utils
{
    /// <summary>
    /// An <see cref="ObjectList"/> with string keys and distinct values.
    /// </summary>
    public class HashedList : ObjectList
    {
        /// <summary>
        /// Adds <paramref name="value"/> under <paramref name="key"/> and returns the list.
        /// </summary>
        /// <exception cref="ArgumentException">The key or the value is already in the list.</exception>
        public new HashedList Add(string key, object value)
        {
            base.Add(key, value);
            return this;
        }

        /// <summary>
        /// Throws <see cref="ArgumentException"/> for a key that is not a string and for a value
        /// that the list already holds.
        /// </summary>
        protected override void CheckItem(object key, object value)
        {
            if (!(key is string))
                throw new ArgumentException("The key must be a string.", "key");
            foreach (object item in Values)
            {
                if (Equals(item, value))
                    throw new ArgumentException("The value is already in the list.", "value");
            }
        }
    }
}
