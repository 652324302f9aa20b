/*
 * Base for keyed parameter contexts. A subclass supplies GetInternal for its own values, and Get
 * falls back to an optional parent context when that returns null, so contexts chain from most to
 * least specific. The typed Get overloads all end in the four-argument one, which converts the
 * chained value through ParseHelper.Parse. Format hands the pattern and this context to a
 * NameFormatProcessor, so placeholders resolve through the same chain.
 */
using System;
using LorvoNo.Infrastructure.Utils.Formatters;

namespace LorvoNo.Infrastructure.Utils.Context
{
    /// <summary>
    /// 关键字命名的参数列表接口。
    /// </summary>
    public abstract class AbstractContext : IContext, IFormattableContext
    {
        /// <summary>
        /// This may be null, and a context without a parent ends the lookup chain.
        /// </summary>
        private readonly IContext parent;

        /// <summary>
        /// 构建一个默认的参数列表，没有默认值.
        /// </summary>
        public AbstractContext() : this((IContext)null) {}

        /// <summary>
        /// 使用指定的父参数列表来初始化当前的参数列表.
        /// </summary>
        /// <param name="parent">父参数列表.</param>
        public AbstractContext(IContext parent)
        {
            this.parent = parent;
        }

        protected IContext Parent
        {
            get { return this.parent; }
        }

        #region << 方法实现 >>

        public object Get(string key)
        {
            // Null is the not-found signal, so a key whose local value is null is still looked up
            // in the parent.
            object value = GetInternal(key);
            if (value != null)
            {
                return value;
            }
            if (Parent != null)
            {
                // The parent resolves through its own chain, so a three-level chain is searched
                // child, then parent, then grandparent.
                return Parent.Get(key);
            }
            return null;
        }
        
        /// <summary>
        /// 获取指定关键字对应的值.
        /// </summary>
        /// <param name="key">关键字.</param>
        /// <returns>若该关键字存在其对应的值则返回其对应的值,否则为T类型的默认值.</returns>
        /// <remarks>该方法尝试将这个默认值进行自动转换,仅在T为值类型的时候起作用.</remarks>
        public T Get<T>(string key)
        {
            return Get<T>(key, default(T), null, false);
        }

        /// <summary>
        /// 获取指定关键字对应的值.
        /// </summary>
        /// <param name="key">关键字.</param>
        /// <param name="defaultValue">默认值.</param>
        /// <returns>若该关键字存在其对应的值则返回其对应的值,否则为指定的默认值.</returns>
        /// <remarks>该方法尝试将这个默认值进行自动转换,仅在T为值类型的时候起作用.</remarks>
        public T Get<T>(string key, T defaultValue)
        {
            return Get<T>(key, defaultValue, null, false);
        }

        /// <summary>
        /// 获取指定关键字对应的值,,并将之用指定的格式化提供器进行字符串转换.
        /// </summary>
        /// <param name="key">关键字.</param>
        /// <param name="provider">格式化提供器.</param>
        /// <returns>若该关键字存在其对应的值,则返回该关键字对应的值的字符串形式.</returns>
        /// <remarks>该方法尝试将这个默认值进行自动转换,仅在T为值类型的时候起作用.</remarks>
        public T Get<T>(string key, IFormatProvider provider)
        {
            return Get<T>(key, default(T), provider, false);
        }

        /// <summary>
        /// 获取指定关键字对应的值,,并将之用指定的格式化提供器进行字符串转换.
        /// </summary>
        /// <param name="key">关键字.</param>
        /// <param name="defaultValue">默认值.</param>
        /// <param name="provider">格式化提供器.</param>
        /// <returns>若该关键字存在其对应的值则返回其对应的值,否则为指定的默认值.</returns>
        /// <remarks>该方法尝试将这个默认值进行自动转换,仅在T为值类型的时候起作用.</remarks>
        public T Get<T>(string key, T defaultValue, IFormatProvider provider)
        {
            return Get(key, defaultValue, provider, false);
        }

        public T Get<T>(string key, T defaultValue, IFormatProvider provider, bool ensureExists)
        {
            // Get(key) includes the parent chain, so the default and the conversion apply only
            // after every level has been searched.
            return ParseHelper.Parse(Get(key), defaultValue, provider, key, ensureExists);
        }

        /// <summary>
        /// 检查当前参数列表中是否包含指定关键字的参数. 
        /// </summary>
        /// <param name="key">关键字.</param>
        /// <returns> 若当前参数中包含该关键字,返回<see cref="F:Boolean.True"/>, 否则返回<see cref="F:Boolean.False"/>. </returns>
        public bool Contains(string key)
        {
            // This is true only when some level holds a non-null value; a key stored with a null
            // value counts as absent.
            return Get(key) != null;
        }

        public string Format(string pattern)
        {
            // Fuzzy is the default method.
            return Format(pattern, FormatMethod.Fuzzy);
        }

        public string Format(string pattern, FormatMethod method)
        {
            return Format(pattern, method, null);
        }

        public string Format(string pattern, FormatMethod method, IFormatProvider provider)
        {
            if (method == FormatMethod.None)
            {
                // None returns the pattern untouched, without parsing it.
                return pattern;
            }
            else
            {
                NameFormatProcessor processor = new NameFormatProcessor(pattern);
                // Only Exact uses FormatExact; every other method, Fuzzy included, goes to Format.
                return method == FormatMethod.Exact ? processor.FormatExact(provider, this) : processor.Format(provider, this);
            }
        }

        #endregion

        /// <summary>
        /// Return null for a key this level does not hold, which lets Get consult the parent.
        /// </summary>
        protected abstract object GetInternal(string key);
    }
}
