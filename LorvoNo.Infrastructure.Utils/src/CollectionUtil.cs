/*
 * Collection helpers: a null-or-empty test for any ICollection, arrays included, an all-null test
 * for sequences of reference types, and a switch that sets the private _readOnly field of a
 * NameObjectCollectionBase through reflection.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Reflection;

namespace LorvoNo.Infrastructure.Utils
{
    /// <summary>
    /// 提供集合相关的工具方法。
    /// </summary>
    public static class CollectionUtil
    {
        private static FieldInfo fieldInfo = null;
        private static FieldInfo GetFieldInfo()
        {
            // The FieldInfo is looked up once and cached; two threads arriving first may both look
            // it up and get the same result.
            if (fieldInfo == null)
            {
                fieldInfo = typeof(NameObjectCollectionBase).GetField("_readOnly", BindingFlags.NonPublic | BindingFlags.Instance);
            }
            return fieldInfo;
        }

        public static void SetReadOnly(NameObjectCollectionBase instance, bool value)
        {
            // Setting false lets a read-only collection derived from NameObjectCollectionBase,
            // such as a NameValueCollection, accept changes again.
            GetFieldInfo().SetValue(instance, value);
        }

        /// <summary>
        /// 判断一个集合对象是否为NULL或为空，空的意思是集合对象中的元素个数为0。
        /// </summary>
        /// <param name="collection">所检查的目标集合对象。可以是数组或实现ICollection的对象，参见<see cref="System.Collections.ICollection"/>。</param>
        /// <returns>若集合对象为NULL或元素个数为0（空），则返回true；否则返回false。</returns>
        public static bool IsNullOrEmpty(ICollection collection)
        {
            return collection == null || collection.Count == 0;
        }

        /// <summary>
        /// 判断一个集合/数组中是否所有的元素都为NULL。
        /// </summary>
        /// <typeparam name="T">集合/数组中的元素类型。</typeparam>
        /// <param name="collection">目标集合/数组。</param>
        /// <returns>若目标集合的数据中所有的元素都为NULL，返回true，否则返回false。</returns>
        /// <exception cref="ArgumentNullException">集合/数组为NULL。</exception>
        public static bool IsAllElementsIsNull<T>(System.Collections.Generic.IEnumerable<T> collection) where T : class
        {
            if (collection == null)
                throw new ArgumentNullException("试图判断一个NULL的集合是否所有的元素都为NULL。");
            // An empty sequence returns true; the loop stops at the first non-null element.
            foreach (T element in collection)
            {
                if (element != null)
                    return false;
            }
            return true;
        }
    }
}
