// Stands in for Meldanor.Utility's enum extensions.
namespace Meldanor.Utility
{
    public static class EnumExtensions
    {
        /// <summary>The enum member's numeric value.</summary>
        public static int ToInt32<TEnum>(this TEnum value) where TEnum : struct, Enum => Convert.ToInt32(value, System.Globalization.CultureInfo.InvariantCulture);
    }
}
