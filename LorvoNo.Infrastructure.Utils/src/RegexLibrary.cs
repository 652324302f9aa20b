/*
 * Keeps a fixed table of named regular expressions that the static constructor builds once.
 * Validate returns false for null input and otherwise looks the name up through GetRegex, which
 * throws ArgumentException for an unknown name. Callers unsure of a name can check ContainsRegex
 * first.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace LorvoNo.Infrastructure.Utils
{
    /// <summary>
    /// 解析规则集合。
    /// </summary>
    public static class RegexLibrary
    {
        /// <summary>
        /// Keys use the default case-sensitive string comparison, so "url" does not find "URL".
        /// </summary>
        private readonly static Dictionary<string, Regex> _all;

        static RegexLibrary()
        {
            _all = new Dictionary<string, Regex>();

            // ExplicitCapture makes only the named groups such as user, domain, port and path
            // capture, while plain parentheses only group. Compiled trades a slower first build
            // for faster matching.
            RegexOptions options =
                RegexOptions.ExplicitCapture |
                RegexOptions.Compiled;

            _all.Add("EmailAddress", new Regex(@"^(?'user'[\w-\.]+)@((?'domain'(\[?[\d]{1,3}\.[\d]{1,3}\.[\d]{1,3}\.[\d]{1,3}\])|(((([\w\-])+\.)+)([a-zA-Z]{2,4}))))$", options));
            _all.Add("Html", new Regex(@"(?i)<\/?\w+((\s+\w+(\s*=\s*(?:"".*?""|'.*?'|[^'"">\s]+))?)+\s*|\s*)\/?>", options));
            // Password accepts six or more non-whitespace characters, and UserName needs four or
            // more ASCII letters or digits.
            _all.Add("Password", new Regex(@"^([\S]){6,}$", options));
            _all.Add("UserName", new Regex(@"^([a-zA-Z0-9]){4,}$", options));
            _all.Add("NickName", new Regex(@"^([\S]){1,20}$", options));
            _all.Add("Mail", new Regex(@"^\w+((-\w+)|(\.\w+))*\@[A-Za-z0-9]+((\.|-)[A-Za-z0-9]+)*\.[A-Za-z0-9]+$", options));
            _all.Add("URL", new Regex(@"^https?://(?'domain'[^:/]+\.[^:/]+)(?::(?'port'[1-9]\d*))?(?:/(?'path'.+))?$", options));
            // This pattern has no ^ or $ anchors, so IsMatch succeeds when such a number appears
            // anywhere in the input.
            _all.Add("Phone", new Regex(@"\d{3}-\d{8}|\d{4}-\d{7}", options));
        }

        /// <summary>
        /// 验证输入数据是否合法。
        /// </summary>
        /// <param name="regexName">验证规则名称。</param>
        /// <param name="value">要验证的值。</param>
        /// <returns>如果合法返回true否则返回false。</returns>
        public static bool Validate(string regexName, string value)
        {
            //检验合法性
            if (value == null) return false;

            return GetRegex(regexName).IsMatch(value);
        }

        /// <summary>
        /// 根据规则名称获取规则对象。
        /// </summary>
        /// <param name="regexName">规则名称。</param>
        /// <returns>解析规则。</returns>
        /// <exception cref="System.ArgumentException">如果解析规则集合中没有规则名称或者规则名称指定的解析规则为null。</exception>
        public static Regex GetRegex(string regexName)
        {
            if (!_all.ContainsKey(regexName))
                throw new ArgumentException();
            return _all[regexName];
        }

        /// <summary>
        /// 检测解析规则是否存在。
        /// </summary>
        /// <param name="regexName">规则名称。</param>
        /// <returns>如果存在返回true否则返回false。</returns>
        public static bool ContainsRegex(string regexName)
        {
            return _all.ContainsKey(regexName);
        }
    }
}
