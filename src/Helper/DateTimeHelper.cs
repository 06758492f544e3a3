using System;
using System.Globalization;

namespace GARVERA.UnitInfo.Helper
{
    public static class DateTimeHelper
    {
        /// <summary>Exact parse in the invariant culture; null when the text does not parse.</summary>
        public static DateTime? ConvertToDateTime(string text, string format) =>
            DateTime.TryParseExact(text, format, CultureInfo.InvariantCulture, DateTimeStyles.None, out var value) ? value : (DateTime?)null;
        /// <summary>
        /// WMI's CIM_DATETIME, yyyyMMddHHmmss.ffffff+UUU, read as written; the UTC offset is not
        /// applied.
        /// </summary>
        public static DateTime? ConvertToDateTime(string cimDateTime) =>
            cimDateTime?.Length >= 21 ? ConvertToDateTime(cimDateTime.Substring(0, 21), "yyyyMMddHHmmss.ffffff") : null;
    }
}
