// Stands in for Meldanor.Utility's EnumTraits: conversions between enum types.
namespace Meldanor.Utility
{
    public static class EnumTraits<TEnum> where TEnum : struct, Enum
    {
        /// <summary>The member of <typeparamref name="TEnum"/> with the same numeric value as <paramref name="value"/>.</summary>
        public static TEnum CastFrom<TOther>(TOther value) where TOther : struct, Enum
            => (TEnum)Enum.ToObject(typeof(TEnum), Convert.ToInt64(value, System.Globalization.CultureInfo.InvariantCulture));

        /// <summary>True, with the member, when <paramref name="number"/> is the value of a member of <typeparamref name="TEnum"/>.</summary>
        public static bool TryConvertToEnum(int number, out TEnum value)
        {
            value = (TEnum)Enum.ToObject(typeof(TEnum), number);
            if (Enum.IsDefined(typeof(TEnum), value)) return true;
            value = default;
            return false;
        }
    }
}
