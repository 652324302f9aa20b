/*
 * A Dictionary whose IsReadOnly, as seen through ICollection<KeyValuePair> and IDictionary, turns
 * true once MakeReadOnly is called; nothing turns it back.
 */
using System.Collections.Generic;
using System.Collections;


namespace LorvoNo.Infrastructure.Utils.Collections
{
    public class ReadOnlyDictionary<TKey, TValue> : Dictionary<TKey, TValue>,
        ICollection<KeyValuePair<TKey, TValue>>, IEnumerable<KeyValuePair<TKey, TValue>>,
        ICollection, IDictionary, IEnumerable
    {
        private bool isReadOnly;
        public ReadOnlyDictionary() {}

        public void MakeReadOnly()
        {
            isReadOnly = true;
        }

        bool ICollection<KeyValuePair<TKey, TValue>>.IsReadOnly
        {
            get { return isReadOnly; }
        }

        bool IDictionary.IsReadOnly
        {
            get { return isReadOnly; }
        }
    }
}
