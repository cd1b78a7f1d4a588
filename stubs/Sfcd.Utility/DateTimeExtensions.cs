// Stands in for Sfcd.Utility's DateTime extensions.
namespace Sfcd.Utility
{
    public static class DateTimeExtensions
    {
        /// <summary>Seconds since 1970-01-01 UTC; an unspecified kind counts as UTC.</summary>
        public static long ToUnixTimeSeconds(this DateTime value)
            => new DateTimeOffset(value.Kind == DateTimeKind.Unspecified ? DateTime.SpecifyKind(value, DateTimeKind.Utc) : value).ToUnixTimeSeconds();
    }
}
