namespace VelsaVel.Utility
{
    public static class StringExtensions
    {
        /// <summary>The value when it is set (not null, empty or only white space), otherwise <paramref name="fallback"/>.</summary>
        public static string Coalesce(this string? value, string fallback)
            => string.IsNullOrWhiteSpace(value) ? fallback : value!;
    }
}
