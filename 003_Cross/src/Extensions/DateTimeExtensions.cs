/*
 * Formats a DateTime with fixed zero-padded fields, independent of culture: dates as
 * year.month.day and times on a 24-hour clock, so 9:05:03 PM becomes 21:05:03.
 */
using System;

namespace Cross.Extensions
{
    public static class DateTimeExtensions
    {
        public static string ToDateOnlyFormat(this DateTime value)
        {
            return $"{value.Year:D4}.{value.Month:D2}.{value.Day:D2}";
        }

        public static string ToTimeOnlyFormat(this DateTime value)
        {
            return $"{value.Hour:D2}:{value.Minute:D2}:{value.Second:D2}";
        }

        public static string ToDateAndTimeFormat(this DateTime value)
        {
            return $"{value.Year:D4}.{value.Month:D2}.{value.Day:D2} {value.Hour:D2}:{value.Minute:D2}:{value.Second:D2}";
        }
    }
}
