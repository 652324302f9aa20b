/*
 * A string-keyed dictionary of object values that inherits the typed Get and EnsureGet helpers;
 * each constructor forwards to the matching base constructor.
 */
using System.Collections.Generic;
using LorvoNo.Infrastructure.Utils.Collections;
using System.Runtime.Serialization;


namespace LorvoNo.Infrastructure.Utils.Collections
{
    /// <summary>
    /// 命名的参数列表, 使用一个参数的命名值，可以得到该命名的值.
    /// </summary>
    [System.Serializable()]
    public class ParametersDictionary : ParametersDictionaryBase<object>
    {
        /// <summary>
        /// The serialization runtime needs this constructor to rebuild a [Serializable] instance
        /// from its stored data.
        /// </summary>
        public ParametersDictionary(SerializationInfo info, StreamingContext context) : base(info, context) { }

        public ParametersDictionary(IDictionary<string, object> dictionary, IEqualityComparer<string> comparer)
            : base(dictionary, comparer) { }
        public ParametersDictionary(IDictionary<string, object> dictionary) : base(dictionary) { }

        public ParametersDictionary(int capacity, IEqualityComparer<string> comparer) : base(capacity, comparer) { }
        public ParametersDictionary(IEqualityComparer<string> comparer) : base(comparer) { }

        public ParametersDictionary(int capacity) : base(capacity) { }
        public ParametersDictionary() : base() { }
    }
}
