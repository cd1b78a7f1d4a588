// Stands in for Meldanor.Utility's DateTime2: DateTime helpers.
namespace Meldanor.Utility
{
    public static class DateTime2
    {
        /// <summary>The UTC time that a count of milliseconds since the Unix epoch stands for.</summary>
        public static DateTime FromUnixTimeMilliseconds(long milliseconds) => DateTimeOffset.FromUnixTimeMilliseconds(milliseconds).UtcDateTime;
    }
}
