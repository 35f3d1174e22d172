/*
 * Converts DateTime values to and from ISO 8601 text, en-US style date strings and Unix seconds.
 * The ISO parser splits the text by hand into date, time and zone offset, then rebuilds the moment
 * by adding each part to DateTime.MinValue with the offset folded into hours and minutes. The ISO
 * formatter pads each field with IntToZeroStr, and both Unix conversions measure from one shared
 * UTC epoch field.
 */
namespace QuariBex.Common
{
    using System;
    using System.Globalization;

    public static class DateTimeHelpers
    {
        /// <summary>
        /// Unix time zero, marked Utc so that subtracting it from a UTC value gives plain elapsed
        /// seconds.
        /// </summary>
        private static readonly DateTime UNIX_EPOCH = new DateTime(year: 1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Accepts the extended form with '-' and ':' separators or the basic form with fixed digit
        /// positions, each optionally followed by Z or a +/- offset. Null or empty input yields
        /// DateTime.MinValue with Unspecified kind; malformed or too short input throws from
        /// Convert.ToInt16, Substring or the array indexing.
        /// </summary>
        public static DateTime Iso8601ToDateTime(this string strIso8601DateTime)
        {
            if (string.IsNullOrEmpty(strIso8601DateTime))
            {
                return new DateTime(ticks: 0, kind: DateTimeKind.Unspecified);
            }

            int    nYear     = 0;
            int    nMonth    = 0;
            int    nDay      = 0;
            int    nHour     = 0;
            int    nMinute   = 0;
            int    nTzHour   = 0;
            int    nTzMinute = 0;
            double nSeconds  = 0;
            string strTimeZone = "";

            var components = strIso8601DateTime.Split('T');

            if (components.Length > 0)
            {
                // With no dashes the date is read as yyyyMMdd at offsets 0, 4 and 6 of the whole
                // input, which begins with the date.
                if (-1 != components[0].IndexOf(value: "-"))
                {
                    var dateComponent = components[0].Split('-');

                    nYear  = Convert.ToInt16(dateComponent[0]);
                    nMonth = Convert.ToInt16(dateComponent[1]);
                    nDay   = Convert.ToInt16(dateComponent[2]);
                }
                else
                {
                    nYear  = Convert.ToInt16(strIso8601DateTime.Substring(startIndex: 0, length: 4));
                    nMonth = Convert.ToInt16(strIso8601DateTime.Substring(startIndex: 4, length: 2));
                    nDay   = Convert.ToInt16(strIso8601DateTime.Substring(startIndex: 6, length: 2));
                }
            }

            if (components.Length > 1)
            {
                string[] timeComponents;

                // Z is tested first, then '+', then '-'; the date's own dashes are not seen
                // because only the part after T is searched.
                if (-1 != components[1].IndexOf(value: "Z"))
                {
                    timeComponents = components[1].Split('Z');
                    strTimeZone    = "Z";
                }
                else if (-1 != components[1].IndexOf(value: "+"))
                {
                    timeComponents = components[1].Split('+');
                    strTimeZone    = "+";
                }
                else if (-1 != components[1].IndexOf(value: "-"))
                {
                    timeComponents = components[1].Split('-');
                    strTimeZone    = "-";
                }
                else
                {
                    timeComponents = new string[] { components[1] };
                }

                if (timeComponents.Length > 0)
                {
                    if (-1 != timeComponents[0].IndexOf(value: ":"))
                    {
                        var timeParts = timeComponents[0].Split(':');

                        nHour   = Convert.ToInt16(timeParts[0]);
                        nMinute = Convert.ToInt16(timeParts[1]);

                        // Fractional seconds are cut off, not rounded: 45.678 becomes 45.
                        if (timeParts.Length >= 3 && -1 != timeParts[2].IndexOf(value: "."))
                        {
                            nSeconds = Convert.ToInt16(timeParts[2].Substring(startIndex: 0,
                                                                              length: timeParts[2].IndexOf(value: ".")));
                        }
                        else
                        {
                            nSeconds = timeParts.Length < 3 ? 0 : Convert.ToInt16(timeParts[2]);
                        }
                    }
                    else
                    {
                        // Basic time form HHmm or HHmmss; seconds stay 0 when fewer than six
                        // characters are present.
                        nHour   = Convert.ToInt16(timeComponents[0].Substring(startIndex: 0, length: 2));
                        nMinute = Convert.ToInt16(timeComponents[0].Substring(startIndex: 2, length: 2));
                        nSeconds = timeComponents[0].Length < 6
                                       ? 0
                                       : Convert.ToInt16(timeComponents[0].Substring(startIndex: 4, length: 2));
                    }
                }

                // Colons are removed before reading, so +02:00 and +0200 both give hours 2 and
                // minutes 0, while +02 gives only hours.
                if (2 == timeComponents.Length && strTimeZone != "Z")
                {
                    string strOffset = timeComponents[1].Replace(oldValue: ":", newValue: "");

                    if (strOffset.Length >= 2)
                    {
                        nTzHour = Convert.ToInt16(strOffset.Substring(startIndex: 0, length: 2));
                    }

                    if (strOffset.Length >= 4)
                    {
                        nTzMinute = Convert.ToInt16(strOffset.Substring(startIndex: 2, length: 2));
                    }
                }

                // The offset is subtracted to reach UTC: for 10:30:00+02:00 the hour becomes 10 +
                // (-2) = 8, while a -05:00 offset stays positive and adds five hours.
                if (strTimeZone == "+")
                {
                    nTzHour   = -nTzHour;
                    nTzMinute = -nTzMinute;
                }
            }

            DateTime theDateTime =
                new DateTime(ticks: 0L, kind: strTimeZone == "" ? DateTimeKind.Unspecified :
                                               strTimeZone == "Z" ? DateTimeKind.Utc : DateTimeKind.Local);

            // Years, months and days are added minus one because DateTime.MinValue already sits on
            // the first day of year 1; the offset-adjusted hours and minutes may carry into the
            // previous or next day.
            DateTime tempDateTime = theDateTime.AddYears(nYear - 1);

            tempDateTime = tempDateTime.AddMonths(nMonth - 1);
            tempDateTime = tempDateTime.AddDays(nDay - 1);
            tempDateTime = tempDateTime.AddHours(nHour + nTzHour);
            tempDateTime = tempDateTime.AddMinutes(nMinute + nTzMinute);
            theDateTime  = tempDateTime.AddSeconds(nSeconds);
            // The result is always marked Utc, including input with no zone designator, whose
            // clock values are kept unchanged.
            theDateTime  = DateTime.SpecifyKind(theDateTime, DateTimeKind.Utc);

            return theDateTime;
        }

        /// <summary>
        /// A suffix is chosen only when strTimeZone is empty: Z for Utc values, the local offset or
        /// Z for Local values, and none for Unspecified. Fractions of a second are not written.
        /// </summary>
        public static string DateTimeToIso8601(DateTime dateTime,
                                               string   strDateSeparator = "-",
                                               string   strTimeSeparator = ":",
                                               string   strTimeZone      = "")
        {
            if (dateTime.Kind == DateTimeKind.Utc && string.IsNullOrEmpty(strTimeZone))
            {
                strTimeZone = "Z";
            }

            if (dateTime.Kind == DateTimeKind.Local && string.IsNullOrEmpty(strTimeZone))
            {
                TimeSpan utcOffset = TimeZoneInfo.Local.GetUtcOffset(dateTime);

                if (Math.Abs(utcOffset.TotalMinutes) == 0)
                {
                    strTimeZone = "Z";
                }
                else if (dateTime.Kind == DateTimeKind.Local)
                {
                    // Absolute hours and minutes follow the chosen sign, so an offset of minus
                    // five and a half hours gives -05:30 with the default separator.
                    strTimeZone = (utcOffset.TotalMinutes > 0 ? "+" : "-") +
                                  IntToZeroStr(strValue: Math.Abs(utcOffset.Hours).ToString(), nLength: 2) + strTimeSeparator +
                                  IntToZeroStr(strValue: Math.Abs(utcOffset.Minutes).ToString(), nLength: 2);
                }
            }

            return IntToZeroStr(strValue: dateTime.Year.ToString(), nLength: 4) + strDateSeparator +
                   IntToZeroStr(strValue: dateTime.Month.ToString(), nLength: 2) + strDateSeparator +
                   IntToZeroStr(strValue: dateTime.Day.ToString(), nLength: 2) + "T" +
                   IntToZeroStr(strValue: dateTime.Hour.ToString(), nLength: 2) + strTimeSeparator +
                   IntToZeroStr(strValue: dateTime.Minute.ToString(), nLength: 2) + strTimeSeparator +
                   IntToZeroStr(strValue: dateTime.Second.ToString(), nLength: 2) + strTimeZone;
        }

        public static DateTime StandardToDateTime(string strStandardDateTime, IFormatProvider culture = null)
        {
            // Without a culture, en-US is used with user overrides allowed.
            culture = culture ?? new CultureInfo("en-US", true);

            return Convert.ToDateTime(strStandardDateTime, culture);
        }

        public static string DateTimeToStandard(DateTime dateTime, IFormatProvider culture = null)
        {
            culture = culture ?? new CultureInfo("en-US", true);

            // In a custom format Z is not a specifier, so it is copied as a literal letter; ddd
            // and MMM give abbreviated day and month names.
            return dateTime.ToString("ddd, d MMM yyyy HH:mm:ss Z", culture);
        }

        public static DateTime UnixToDateTime(long nSeconds)
        {
            // The epoch is already Utc, so ToUniversalTime leaves the value unchanged.
            return UNIX_EPOCH.AddSeconds(Convert.ToDouble(nSeconds)).ToUniversalTime();
        }

        public static DateTime UnixToDateTime(string strUnixTime)
        {
            // The text is parsed as a double in the current culture and cast to long, which
            // truncates toward zero: 12.9 becomes 12.
            return UnixToDateTime((long)Convert.ToDouble(strUnixTime));
        }

        public static long DateTimeToUnix(DateTime dateTime)
        {
            // ToUniversalTime treats Unspecified values as local; Convert.ToInt64 rounds
            // fractional seconds to the nearest whole, halves going to the even number.
            return Convert.ToInt64((dateTime.ToUniversalTime() - UNIX_EPOCH).TotalSeconds);
        }

        /// <summary>
        /// Right-aligns strValue in a zero-filled buffer of nLength characters: ("7", 2) gives
        /// "07". A value longer than nLength drives the index negative and throws
        /// IndexOutOfRangeException.
        /// </summary>
        internal static string IntToZeroStr(string strValue, int nLength)
        {
            char[] charArray = new char[nLength];

            for (int nCounter = 0; nCounter < charArray.Length; nCounter++)
            {
                charArray[nCounter] = '0';
            }

            for (int nCounter = 0; nCounter < strValue.Length; nCounter++)
            {
                charArray[(nLength - nCounter) - 1] = strValue[(strValue.Length - nCounter) - 1];
            }

            return new string(charArray);
        }
    }
}
