/*
 * Lets a format string use names instead of numbers in its placeholders, such as "{user}" or
 * "{total:N2}". The constructor rewrites the source once into an ordinary composite format with
 * numbered placeholders and records the names in the same order. Each Format call then looks the
 * names up in an IContext, builds the argument array and runs string.Format. FormatExact returns
 * null when any name has no value. The parsed form never changes afterwards, so one instance can
 * serve many contexts.
 */
using System;
using System.Collections;
using System.Text;
using LorvoNo.Infrastructure.Utils.Context;

namespace LorvoNo.Infrastructure.Utils
{
    public class NameFormatProcessor
    {
        #region Class data

        private readonly string sourceFormat; // исходная форма
        private readonly string effectiveFormat; // для String.Format
        /// <summary>
        /// Entry i is the name behind placeholder {i}; a name used twice is stored twice.
        /// </summary>
        private readonly ArrayList names; // список имен аргументов

        #endregion

        #region Constructor

        public NameFormatProcessor(string sourceFormat)
        {
            if (sourceFormat == null)
                throw new ArgumentNullException("sourceFormat");
            this.sourceFormat = sourceFormat;
            names = new ArrayList();
            var effectiveFormatStringBuilder = new StringBuilder(sourceFormat.Length);
            // Example: "Hello {user}, {total:N2}" becomes "Hello {0}, {1:N2}" with names user and
            // total.
            ProcessSubstring(effectiveFormatStringBuilder, 0);
            effectiveFormat = effectiveFormatStringBuilder.ToString();
        }

        #endregion

        public static string Format(string sourceFormat, IContext context)
        {
            return Format(sourceFormat, null, context);
        }

        public static string Format(string sourceFormat, IFormatProvider provider, IContext context)
        {
            // The static forms parse the format on every call; keeping an instance avoids
            // reparsing.
            return new NameFormatProcessor(sourceFormat).Format(provider, context);
        }

        public static string FormatExact(string sourceFormat, IContext context)
        {
            return FormatExact(sourceFormat, null, context);
        }

        public static string FormatExact(string sourceFormat, IFormatProvider provider, IContext context)
        {
            return new NameFormatProcessor(sourceFormat).FormatExact(provider, context);
        }

        public string Format(IContext context)
        {
            return Format((IFormatProvider)null, context);
        }

        public string Format(IFormatProvider provider, IContext context)
        {
            bool allEntriesFound;
            return Format(provider, context, out allEntriesFound);
        }

        public string Format(IFormatProvider provider, IContext context, out bool allEntriesFound)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }
            // из контекста получили список аргументов
            allEntriesFound = true;
            var arguments = new object[names.Count]; // новый список с аргументами
            for (int i = 0; i < names.Count; i++)
            {
                // Names reach the context as written, untrimmed, so "{ user }" looks up " user ".
                // A null result marks the set incomplete, and string.Format prints it as empty.
                arguments[i] = context.Get((string) names[i]);
                if (allEntriesFound && arguments[i] == null)
                {
                    allEntriesFound = false;
                }
            }
            // отформировали
            return string.Format(provider, effectiveFormat, arguments);
        }

        public string FormatExact(IFormatProvider provider, IContext context)
        {
            bool allEntriesFound;
            string result = Format(provider, context, out allEntriesFound);
            // Only null counts as missing, so an empty string value still counts as found.
            if (!allEntriesFound)
                return null;
            return result;
        }

        #region Processor innards

        private void ProcessSubstring(StringBuilder sb, int startIndex)
        {
            // Each call handles one brace group from startIndex and recurses on the rest, scanning
            // the source left to right once.
            int openBracketIndex = sourceFormat.IndexOf('{', startIndex);
            int closingBracketIndex = -1;
            if (openBracketIndex >= 0)
            {
                closingBracketIndex = sourceFormat.IndexOf('}', openBracketIndex);
            }
            int length = sourceFormat.Length;
            // With no '{', or no '}' after it, the remaining text is copied unchanged.
            if (closingBracketIndex < 0)
            {
                // остаток строки без параметров
                sb.Append(sourceFormat, startIndex, length - startIndex);
                return;
            }
            // найдены вместе "{}" - так нельзя
            if (closingBracketIndex - openBracketIndex == 1)
            {
                // "{}" is copied as it stands and gets no index.
                sb.Append(sourceFormat, startIndex, closingBracketIndex - startIndex + 1);
                startIndex = closingBracketIndex + 1;
            }
                // найден экранированный }, при закр. скобка в конце строки этот случай отсекается
            else if (closingBracketIndex < length - 1 && sourceFormat[closingBracketIndex + 1] == '}')
            {
                // Example: "{{x}}" finds '{' at 0 and '}' at 3 followed by another '}', so all
                // five characters are copied and string.Format later renders "{x}".
                sb.Append(sourceFormat, startIndex, closingBracketIndex - startIndex + 2);
                startIndex = closingBracketIndex + 2;
            }
            else
            {
                // получим имя параметра (без форматирования)
                var paramName = sourceFormat.Substring(openBracketIndex + 1, closingBracketIndex - openBracketIndex - 1);
                // условие форматирования
                string paramExpression = string.Empty;
                // поиск символов форматирования (запятой или двоеточия)
                int commaIndex = FindFormatComma(paramName);
                // Whichever of ',' or ':' comes first splits name from expression: "amt,10:N2"
                // gives "amt" and ",10:N2", while "t:hh,mm" gives "t" and ":hh,mm".
                if (commaIndex >= 0)
                {
                    // отфильтровали выражение форматирования
                    paramExpression = paramName.Substring(commaIndex, paramName.Length - commaIndex);
                    paramName = paramName.Substring(0, commaIndex);
                }
                // далее размещаем сформированное имя аргумента в новой форме
                names.Add(paramName);
                // The placeholder number is the name's position in names, so a repeated name gets
                // a new number each time.
                sb
                    // скопировали до {
                    .Append(sourceFormat, startIndex, openBracketIndex - startIndex)
                    // продолжается введенным индексом
                    .Append('{').Append(names.Count - 1)
                    // перепишем условие форматирования
                    .Append(paramExpression)
                    // закрываем фигурной скобкой
                    .Append('}');
                startIndex = closingBracketIndex + 1;
            }
            ProcessSubstring(sb, startIndex);
        }

        private static int FindFormatComma(string name)
        {
            int colonIndex = name.IndexOf(':');
            int commaIndex = name.IndexOf(',');
            if (commaIndex >= 0 && (colonIndex < 0 || commaIndex < colonIndex))
                return commaIndex;
            if (colonIndex >= 0)
                return colonIndex;
            return -1;
        }

        public int NamesCount
        {
            get
            {
                return names.Count;
            }
        }

        public string[] NameEntries
        {
            get
            {
                // Returns a new array on each call, so changing it does not affect the processor.
                return (string[]) names.ToArray(typeof (string));
            }
        }

        #endregion
    }
}
