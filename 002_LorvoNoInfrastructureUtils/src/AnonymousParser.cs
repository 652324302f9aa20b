using System;
using LorvoNo.Infrastructure.Utils;

namespace LorvoNo.Infrastructure.Utils
{
	internal sealed class AnonymousParser : StringParser
	{
            public AnonymousParser()
            {
            }

            /// <summary>
            /// The pattern's first '|' segment is ignored; for example "x|Yes|No|-" gives "Yes" for
            /// a true value, "No" for a false one and "-" for an empty one.
            /// </summary>
            public string Format(object target, string pattern)
            {
                String found = "有效";
                string def = "无效";
                string emptyValue = string.Empty;
                // With no '|' in the pattern, the built-in true and false texts are used and an
                // empty value gives an empty string.
                if (pattern.IndexOf('|') >= 0)
                {
                    string[] strs = pattern.Split('|');
                    found = strs[1];
                    if (strs.Length > 2)
                        def = strs[2];
                    if (strs.Length > 3)
                        emptyValue = strs[3];
                }
                // The empty check comes before the truth test, so a null or DBNull target never
                // reaches IsTrue.
                if (StringUtil.IsDBNullOrEmpty(target))
                    return emptyValue;
                if (IsTrue(target))
                    return found;
                else
                    return def;
                
            }
        }
}
