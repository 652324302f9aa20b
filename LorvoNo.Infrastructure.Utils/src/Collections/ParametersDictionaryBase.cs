/*
 * A Dictionary keyed by string whose Get and EnsureGet methods turn a stored value into any
 * requested type through ParseHelper.Parse, with an optional default and format provider.
 */
using System.Collections.Generic;
using System;
using System.Runtime.Serialization;

namespace LorvoNo.Infrastructure.Utils.Collections
{
    public class ParametersDictionaryBase<TValue> : Dictionary<string, TValue>
    {
        public ParametersDictionaryBase(SerializationInfo info, StreamingContext context) : base(info, context) { }

        public ParametersDictionaryBase(IDictionary<string, TValue> dictionary, IEqualityComparer<string> comparer)
            : base(dictionary, comparer) { }

        public ParametersDictionaryBase(IDictionary<string, TValue> dictionary) : base(dictionary) { }

        public ParametersDictionaryBase(int capacity, IEqualityComparer<string> comparer)
            : base(capacity, comparer) { }

        public ParametersDictionaryBase(IEqualityComparer<string> comparer) : base(comparer) { }

        public ParametersDictionaryBase(int capacity) : base(capacity) { }

        public ParametersDictionaryBase() : base() { }


        #region << 方法实现 >>
        protected T InternalGet<T>(string key, T defaultValue, IFormatProvider provider, bool ensureExists)
        {
            TValue value;
            // TryGetValue leaves value at default(TValue) for a missing key, so a missing key and
            // a stored null reach ParseHelper alike, along with the key and the ensureExists flag.
            base.TryGetValue(key, out value);
            return ParseHelper.Parse(value, defaultValue, provider, key, ensureExists);
        }

        public T Get<T>(string key, T defaultValue, IFormatProvider provider)
        {
            return InternalGet(key, defaultValue, provider, false);
        }

        public T Get<T>(string key, T defaultValue)
        {
            return InternalGet(key, defaultValue, null, false);
        }

        public T Get<T>(string key, IFormatProvider provider)
        {
            // Overloads without a default pass default(T), for example 0 for int or null for
            // string.
            return InternalGet(key, default(T), provider, false);
        }

        public T Get<T>(string key)
        {
            return InternalGet(key, default(T), null, false);
        }

        public T EnsureGet<T>(string key, IFormatProvider provider)
        {
            // EnsureGet differs from Get only in passing ensureExists as true.
            return InternalGet(key, default(T), provider, true);
        }

        public T EnsureGet<T>(string key)
        {
            return InternalGet(key, default(T), null, true);
        }

        public void RemoveIfExists(string key)
        {
            if (ContainsKey(key))
                Remove(key);
        }

        public bool IsNotExistsOrNull(string key)
        {
            // This is true when the key is absent or maps to null; for a value-type TValue, only
            // absence can make it true.
            return !ContainsKey(key) || this[key] == null;
        }
        #endregion

    }
}
