// Stands in for Meldanor.Utility's CultureInfo2: the invariant culture with ISO 8601 date and time patterns.
using System.Globalization;

namespace Meldanor.Utility
{
    public static class CultureInfo2
    {
        public static CultureInfo InvariantCultureWithIso8601 { get; } = Create();

        private static CultureInfo Create()
        {
            var culture = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            culture.DateTimeFormat.ShortDatePattern = "yyyy-MM-dd";
            culture.DateTimeFormat.LongDatePattern = "yyyy-MM-dd";
            culture.DateTimeFormat.ShortTimePattern = "HH:mm";
            culture.DateTimeFormat.LongTimePattern = "HH:mm:ss";
            culture.DateTimeFormat.FullDateTimePattern = "yyyy-MM-dd'T'HH:mm:ss";
            return CultureInfo.ReadOnly(culture);
        }
    }
}
