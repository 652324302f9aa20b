using System;

namespace LorvoNo.Infrastructure.Utils.Formatters
{
    /// <summary>
    /// Класс предназначен для форматирования значения пола.
    /// Формат: "ключ|мужской|женский|не определен" (части после ключа необязательны).
    /// Значение, начинающееся с "m", - мужской пол, с "f" - женский,
    /// иначе возвращается текст "не определен".
    /// </summary>
    public class GenderFormatter : IFormatter
    {
        #region IFormatter Members
        public string Format(object arg, string format)
        {
            // Null, DBNull and empty values print nothing.
            if (StringUtil.IsDBNullOrEmpty(arg))
                return string.Empty;
            string maleText = "Мужской";
            string femaleText = "Женский";
            string neutralText = "Неопределен";
            if (format.IndexOf('|') >= 0)
            {
                string[] formats = format.Split('|');
                // Any pipe sets the male text, even to an empty string, which is unlike how the
                // female and neutral texts fall back.
                maleText = formats[1];
                if (formats.Length > 2)
                    femaleText = formats[2];
                if (formats.Length > 3)
                    neutralText = formats[3];
            }
            // Case-insensitive: "M" and "male" both match; "female" starts with "f" and is checked
            // only after "m".
            if (arg.ToString().ToLower().StartsWith("m"))
                return maleText;
            if (arg.ToString().ToLower().StartsWith("f"))
                return femaleText;
            // иначе неопределён
            return neutralText;
        }
        #endregion
    }
}
