/*
 * Extension helpers that test text for a number or a date, convert it, and take its right-hand
 * end.
 */
namespace DBQuery.Common
{
    using System;
    using System.Globalization;

    public static class StringHelper
    {
        public static bool IsNumeric(this string value)
        {
            double number;
            // NumberStyles.Any accepts decimals, so "2.5" passes here while ToInt32 throws on it.
            return double.TryParse(value, NumberStyles.Any, CultureInfo.CurrentCulture, out number);
        }

        public static int ToInt32(this string value)
        {
            return Convert.ToInt32(value);
        }

        public static bool IsDate(this string value)
        {
            DateTime date;
            return DateTime.TryParse(value, out date);
        }

        public static DateTime ToDate(this string value)
        {
            return DateTime.Parse(value);
        }

        public static string Right(this string value, int length)
        {
            // Right("abcdef", 2) gives "ef".
            return value.Length <= length ? value : value.Substring(value.Length - length);
        }
    }
}
