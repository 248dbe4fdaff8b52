/*
 * Resolves date and time format specifiers through a shared static map and offers DateTime
 * extensions for rounding to the minute and stepping back to a weekday. AddDateFormat and the
 * DateFormatList setter fill the map and GetFormat reads it, so entries must be registered before
 * lookups can return them.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using RaldaNo.Logger;

namespace RaldaNo
{
    public static class DateFormatHelper
    {
        #region static strings and fields
        public const string SonarDateFormat = "SONAR_DATE";
        public const string SonarTimeFormat = "SONAR_TIME";
        public const string SonarDateTimeFormat = "SONAR_DATE_TIME";

        private static readonly ILogWrapper m_Log = LogWrapperManager.GetLogWrapper(MethodInfo.GetCurrentMethod().DeclaringType);
        private static Dictionary<string, string> m_DateFormatList = new Dictionary<string, string>();
        #endregion

        #region static properties
        public static Dictionary<string, string> DateFormatList
        {
            get { return m_DateFormatList; }
            // Null is replaced with an empty map, so DateFormatList is never null.
            set { m_DateFormatList = value ?? new Dictionary<string, string>(); }
        }
        #endregion

        public static void AddDateFormat(string formatSpecifier, string format)
        {
            if (string.IsNullOrEmpty(formatSpecifier) || string.IsNullOrEmpty(format)) return;

            m_DateFormatList[formatSpecifier] = format;
        }

        /// <summary>
        /// An empty map returns format unchanged, and a null or empty format falls back to the
        /// SONAR_DATE entry. For example, with {"SONAR_DATE":"dd.MM.yyyy"}, null gives "dd.MM.yyyy"
        /// and "HH:mm" passes through unchanged.
        /// </summary>
        public static string GetFormat(string format, string formatOwnerName)
        {
            if (DateFormatList.Count == 0)
                return format;
            if (string.IsNullOrEmpty(format))
            {
                if (!DateFormatList.ContainsKey(SonarDateFormat))
                    return format;

                return DateFormatList[SonarDateFormat];
            }
            if (DateFormatList.ContainsKey(format))
                return DateFormatList[format];

            return format;
        }


        /// <summary>
        /// Only whole seconds are used, so milliseconds are kept: 10:15:30 becomes 10:15:00, and
        /// 10:15:31.500 becomes 10:16:00.500.
        /// </summary>
        public static DateTime RoundToMinutes(this DateTime dateTime)
        {
            var rem = dateTime.Second;
            if (rem == 0) return dateTime;
            return (rem <= 30) ? dateTime.AddSeconds(-rem) : dateTime.AddSeconds(60 - rem);
        }

        /// <summary>
        /// A date already on dow is returned as is. For Monday with target Friday, distance is
        /// 1-5=-4, which wraps to 3, so the result is three days back and the time of day is kept.
        /// </summary>
        public static DateTime GetPastDow(this DateTime date, DayOfWeek dow)
        {
            var distance = (int) date.DayOfWeek - (int) dow;
            while (distance < 0) distance += 7;
            return date.AddDays(-distance);
        }
    }
}
