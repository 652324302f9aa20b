using System;

namespace LorvoNo.Infrastructure.Utils
{
    /// <summary>
    /// The parts of a date that a date pattern shows; a combined value shows each of its parts.
    /// </summary>
    [Flags]
    public enum DatePatternType
    {
        Year = 1,
        Month = 2,
        Day = 4,
        Hour = 8,
        Minute = 16,
        Second = 32,
        YearMonth = Year | Month,
        MonthDay = Month | Day,
        YearMonthDay = Year | Month | Day,
        Full = YearMonthDay | Hour | Minute | Second
    }
}
