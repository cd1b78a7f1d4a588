// Stands in for Meldanor.Utility's enum extensions.
namespace Meldanor.Utility
{
    public static class EnumExtensions
    {
        /// <summary>The enum member's numeric value.</summary>
        public static int ToInt32<TEnum>(this TEnum value) where TEnum : struct, Enum => Convert.ToInt32(value, System.Globalization.CultureInfo.InvariantCulture);

        /// <summary>The member's [EnumMember] value, as serializers write it, else its name.</summary>
        public static string GetSerializedString<TEnum>(this TEnum value) where TEnum : struct, Enum
            => GetAttribute<TEnum, System.Runtime.Serialization.EnumMemberAttribute>(value)?.Value ?? value.ToString();

        /// <summary>The member's [Description] text; without one, its name when fallBackToName, else null.</summary>
        public static string? GetDescription<TEnum>(this TEnum value, bool fallBackToName) where TEnum : struct, Enum
            => GetAttribute<TEnum, System.ComponentModel.DescriptionAttribute>(value)?.Description ?? (fallBackToName ? value.ToString() : null);

        private static TAttribute? GetAttribute<TEnum, TAttribute>(TEnum value) where TEnum : struct, Enum where TAttribute : Attribute
            => typeof(TEnum).GetField(value.ToString()) is { } field ? (TAttribute?)Attribute.GetCustomAttribute(field, typeof(TAttribute)) : null;
    }
}
