/*
 * Formats and parses timestamps with one fixed pattern and the invariant culture, so strings
 * written by GetDateString read back through GetDateFromString whatever the device locale; the
 * other helpers drop the time of day from a DateTime.
 */
using System;
using System.Globalization;
using UnityEngine;

namespace Assets.Scripts
{
    public static class DateConverter
    {
        /// <summary>
        /// Day padded to two digits, month unpadded, four-digit year, then a 24-hour time separated
        /// by dots; ParseExact rejects any other shape with a FormatException.
        /// </summary>
        public static string TimeFormat { get; } = "dd.M.yyyy. HH.mm.ss";
        public static CultureInfo TimeCulture { get; } = CultureInfo.InvariantCulture;

        public static string GetNowString()
        {
            return DateTime.Now.ToString(TimeFormat, TimeCulture);
        }

        public static DateTime GetToday()
        {
            return new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
        }

        public static DateTime GetZeroDate(DateTime input)
        {
            return new DateTime(input.Year, input.Month, input.Day);
        }

        public static DateTime GetZeroDate(string date)
        {
            return DateTime.ParseExact(date, TimeFormat, TimeCulture);
        }

        public static string GetDateString(DateTime date)
        {
            return date.ToString(TimeFormat, TimeCulture);
        }

        public static DateTime GetDateFromString(string date)
        {
            return DateTime.ParseExact(date, TimeFormat, TimeCulture);
        }
    }
}
