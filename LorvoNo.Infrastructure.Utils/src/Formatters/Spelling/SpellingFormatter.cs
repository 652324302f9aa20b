/*
 * Rounds the amount to kopecks and splits the whole roubles into groups of three digits. Each
 * group is then spelled from the highest down, using the word tables, and takes its noun form from
 * GetForm. The kopecks follow as two digits with their own noun. Append skips empty table entries,
 * so zeros add neither words nor extra spaces.
 */
using System;
using System.Text;

namespace LorvoNo.Infrastructure.Utils.Formatters.Spelling
{
    /// <summary>
    /// Writes an amount out in Russian words: roubles in words, kopecks in two digits, e.g.
    /// 2021.01 gives "две тысячи двадцать один рубль 01 копейка". The amount is rounded to
    /// kopecks; a negative amount starts with "минус". Amounts up to trillions are spelled.
    /// </summary>
    public class SpellingFormatter : IFormatter
    {
        private static readonly string[] Hundreds =
            { "", "сто", "двести", "триста", "четыреста", "пятьсот", "шестьсот", "семьсот", "восемьсот", "девятьсот" };
        private static readonly string[] Tens =
            { "", "", "двадцать", "тридцать", "сорок", "пятьдесят", "шестьдесят", "семьдесят", "восемьдесят", "девяносто" };
        private static readonly string[] Units =
            {
                "", "один", "два", "три", "четыре", "пять", "шесть", "семь", "восемь", "девять", "десять",
                "одиннадцать", "двенадцать", "тринадцать", "четырнадцать", "пятнадцать", "шестнадцать",
                "семнадцать", "восемнадцать", "девятнадцать"
            };
        // Forms for 1, for 2-4 and for 5-20 of each group of three digits; тысяча is feminine.
        private static readonly string[,] Groups =
            {
                { "рубль", "рубля", "рублей" }, { "тысяча", "тысячи", "тысяч" },
                { "миллион", "миллиона", "миллионов" }, { "миллиард", "миллиарда", "миллиардов" },
                { "триллион", "триллиона", "триллионов" }
            };
        private static readonly string[] Kopecks = { "копейка", "копейки", "копеек" };

        #region IFormatter Members
        public string Format(object arg, string format)
        {
            if (StringUtil.IsDBNullOrEmpty(arg))
                return string.Empty;
            decimal amount = Math.Round(Convert.ToDecimal(arg), 2, MidpointRounding.AwayFromZero);
            decimal roubles = decimal.Truncate(Math.Abs(amount));
            // Exact because the amount already has at most two decimals, e.g. 2021.005 rounds away
            // from zero to 2021.01, giving 1 kopeck.
            int kopecks = (int)((Math.Abs(amount) - roubles) * 100);
            StringBuilder text = new StringBuilder(amount < 0 ? "минус " : "");
            if (roubles == 0)
                text.Append("ноль ");
            // One slot per row of Groups, units group first: 2021 fills triads[0] = 21 and
            // triads[1] = 2.
            int[] triads = new int[Groups.GetLength(0)];
            for (int i = 0; roubles > 0; i++)
            {
                triads[i] = (int)(roubles % 1000);
                roubles = decimal.Truncate(roubles / 1000);
            }
            for (int i = triads.Length - 1; i >= 0; i--)
            {
                int n = triads[i];
                // A zero group above the units is left out entirely, but the units group is always
                // written so the rouble noun appears: 1000 gives "одна тысяча рублей".
                if (n == 0 && i > 0)
                    continue;
                // Below 20 the whole remainder indexes Units (13 gives "тринадцать", and Tens[1]
                // is empty); above it only the last digit does (21 gives "двадцать" plus "один").
                int units = n % 100 < 20 ? n % 100 : n % 10;
                Append(text, Hundreds[n / 100]);
                Append(text, Tens[n % 100 / 10]);
                // The feminine тысяча needs "одна" and "две", so the 2 in 2021 gives "две тысячи".
                Append(text, i == 1 && units == 1 ? "одна" : (i == 1 && units == 2 ? "две" : Units[units]));
                text.Append(Groups[i, GetForm(n)]).Append(' ');
            }
            return text.Append(kopecks.ToString("00")).Append(' ').Append(Kopecks[GetForm(kopecks)]).ToString();
        }
        #endregion

        private static void Append(StringBuilder text, string word)
        {
            if (word.Length > 0)
                text.Append(word).Append(' ');
        }

        /// <summary>
        /// 0 for 1, 21, 31...; 1 for 2-4, 22-24...; 2 for the rest, 11-14 included.
        /// </summary>
        private static int GetForm(int n)
        {
            // Zero takes form 2 as well, so 0 kopecks reads "00 копеек".
            if (n % 100 / 10 == 1 || n % 10 == 0 || n % 10 > 4)
                return 2;
            return n % 10 == 1 ? 0 : 1;
        }
    }
}
