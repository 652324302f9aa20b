using System.Collections;
using System.Collections.Specialized;

namespace LorvoNo.Infrastructure.Utils
{
    /// <summary>
    /// A list of objects kept in the order they were added, reached by index or by key;
    /// foreach gives the values in that order.
    /// </summary>
    public class ObjectList : OrderedDictionary, IDictionary
    {
        /// <summary>
        /// Adds <paramref name="value"/> under <paramref name="key"/> and returns the list.
        /// </summary>
        public ObjectList Add(string key, object value)
        {
            ((IDictionary)this).Add(key, value);
            return this;
        }

        /// <summary>
        /// Enumerates the values in order.
        /// </summary>
        public new IEnumerator GetEnumerator()
        {
            return Values.GetEnumerator();
        }

        void IDictionary.Add(object key, object value)
        {
            CheckItem(key, value);
            base.Add(key, value);
        }

        /// <summary>
        /// Called before an item is added; throws if the item may not be added.
        /// </summary>
        protected virtual void CheckItem(object key, object value)
        {
        }
    }
}
