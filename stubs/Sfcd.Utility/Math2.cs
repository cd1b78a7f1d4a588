// Stands in for Sfcd.Utility's Math2: Math functions for types Math lacks.
namespace Sfcd.Utility
{
    public static class Math2
    {
        /// <summary>The earlier of the two values.</summary>
        public static DateTime Min(DateTime a, DateTime b) => a <= b ? a : b;
    }
}
