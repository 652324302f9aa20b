/*
 * Turns a value into one of three texts: the empty text for null, DBNull or an empty string, and
 * otherwise the true or false text as chosen by the inherited IsTrue.
 */
using System;
using LorvoNo.Infrastructure.Utils;

namespace LorvoNo.Infrastructure.Utils
{
	internal sealed class AnonymousParser : StringParser
	{
            public AnonymousParser()
            {
            }

            public string Format(object target, string pattern)
            {
                String trueText = "有效";
                string falseText = "无效";
                string emptyValue = string.Empty;
                if (pattern.IndexOf('|') >= 0)
                {
                    // Part 0 is ignored, so "x|Yes|No|-" gives Yes, No and - as the true, false
                    // and empty texts; any part left out keeps its built-in default.
                    string[] parts = pattern.Split('|');
                    trueText = parts[1];
                    if (parts.Length > 2)
                        falseText = parts[2];
                    if (parts.Length > 3)
                        emptyValue = parts[3];
                }
                if (StringUtil.IsDBNullOrEmpty(target))
                    return emptyValue;
                if (IsTrue(target))
                    return trueText;
                else
                    return falseText;
                
            }
        }
}
