/*
 * Parses date-time text against a fixed set of formats with the invariant culture. Input matching
 * none of them makes ParseExact throw a FormatException.
 */
using System;
using System.Globalization;

namespace DorviVel.CommonServices
{
    public class DateHelper
    {
        /// <summary>
        /// The formats are tried in order and the first match wins. Text without AM/PM whose first
        /// two numbers are both 12 or less is read as day/month, because "dd/MM" comes before the
        /// matching "MM/dd" format.
        /// </summary>
        private static string[] formats = {"MM/dd/yyyy HH:mm:ss tt", "dd/MM/yyyy HH:mm:ss", "yyyy/MM/dd HH:mm:ss", "MM/dd/yyyy HH:mm:ss", "M/dd/yyyy H:mm:ss tt", "M/dd/yyyy H:mm:ss"};

        public static DateTime ParseDate(string input)
        {
            return DateTime.ParseExact(input, formats, CultureInfo.InvariantCulture, DateTimeStyles.None);
        }
    }
}
