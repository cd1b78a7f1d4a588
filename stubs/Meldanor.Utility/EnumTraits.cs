// Stands in for Meldanor.Utility's EnumTraits: conversions between enum types.
namespace Meldanor.Utility
{
    public static class EnumTraits<TEnum> where TEnum : struct, Enum
    {
        /// <summary>The member of <typeparamref name="TEnum"/> with the same numeric value as <paramref name="value"/>.</summary>
        public static TEnum CastFrom<TOther>(TOther value) where TOther : struct, Enum
            => (TEnum)Enum.ToObject(typeof(TEnum), Convert.ToInt64(value, System.Globalization.CultureInfo.InvariantCulture));
    }
}
