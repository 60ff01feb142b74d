/*
 * Extension helpers for listing days in a range, parsing strings into enums and finding the next
 * given weekday.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalmeDor.UK.Utilities
{
    public static class ExtensionsMethods
    {
        /// <summary>
        /// Days truncates, so day 1 10:00 to day 3 09:00 counts 1 day and yields 2 dates. An end
        /// more than a day before the start gives a negative count, and Enumerable.Range throws.
        /// </summary>
        public static IEnumerable<DateTime> Range(this DateTime startDate, DateTime endDate)
        {
            return Enumerable.Range(0, (endDate - startDate).Days + 1)
                             .Select(d => startDate.AddDays(d));
        }

        /// <summary>
        /// Spaces are stripped, so "Just OK" matches JustOK. Null or unknown text returns
        /// default(T).
        /// </summary>
        public static T ToEnum<T>(this string value, bool ignoreCase = true)
        {
            try
            {
                return (T)Enum.Parse(typeof(T), value.Replace(" ", ""), ignoreCase);
            }
            catch
            {
                return default(T);
            }
        }

        /// <summary>
        /// Moves strictly forward. From Wednesday (3) to Monday (1), target becomes 8 and 5 days
        /// are added; the same weekday adds 7.
        /// </summary>
        public static DateTimeOffset Next(this DateTimeOffset from, DayOfWeek dayOfWeek)
        {
            int start = (int)from.DayOfWeek;
            int target = (int)dayOfWeek;
            if (target <= start)
                target += 7;
            return from.AddDays(target - start);
        }

    }
}
