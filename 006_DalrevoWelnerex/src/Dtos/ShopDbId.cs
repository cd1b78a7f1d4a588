/*
 * Wraps a shop database id that must be 1 or more, while default(ShopDbId) keeps 0 as an unset
 * marker. The constructor rejects values below 1. Value throws on the unset state, so reading
 * Value, ToString or any IConvertible member on a default instance fails with
 * InvalidOperationException. Equality and hashing read the raw field instead, so unset instances
 * can be compared and hashed without throwing.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace Dalrevo.Welnerex.Dtos
{
    [DebuggerDisplay("ShopDbId: {Value}")]
    public readonly struct ShopDbId : IEquatable<ShopDbId>, IEquatable<int>, IConvertible
    {
        /// <summary>
        /// Maps null to null and any number to a ShopDbId, so CreateOrNull(0) throws
        /// ArgumentOutOfRangeException instead of returning null.
        /// </summary>
        [return: NotNullIfNotNull("value")]
        public static ShopDbId? CreateOrNull(int? value)
        {
            if (value.HasValue)
            {
                return new ShopDbId(value.Value);
            }
            return default;
        }

        public ShopDbId(int value)
        {
            if (value < 1) throw new ArgumentOutOfRangeException(nameof(value), value, "Value cannot be less than 1.");
            value_doNotReadThisFieldExceptViaProperty = value;
        }

        public int Value
        {
            get
            {
                // A value of zero here means default(ShopDbId), because the constructor never
                // stores a value below 1.
                var v = value_doNotReadThisFieldExceptViaProperty;
                if (v < 1) throw new InvalidOperationException("Invalid ShopDbId value.");
                return v;
            }
        }

        public override string ToString() => Value.ToString(CultureInfo.InvariantCulture);
        public string ToString(IFormatProvider provider) => Value.ToString(provider);

        private bool IsDefault => value_doNotReadThisFieldExceptViaProperty == default;
        /// <summary>
        /// Turns the unset instance into null; for example, default(ShopDbId).NullIfDefault is
        /// null, while new ShopDbId(7).NullIfDefault holds 7.
        /// </summary>
        public ShopDbId? NullIfDefault => IsDefault ? default(ShopDbId?) : this;

        public override bool Equals(object obj)
        {
            // An unset instance equals only null, so default(ShopDbId).Equals((object)0) is false.
            if (IsDefault)
            {
                return obj is null;
            }

            // A boxed int compares by number, so new ShopDbId(5).Equals((object)5) is true.
            if (obj is int asInt32)
            {
                return Equals(asInt32);
            }
            if (obj is ShopDbId asShopDbId)
            {
                return Equals(asShopDbId);
            }

            return false;
        }

        public bool Equals(ShopDbId other)
        {
            // Two unset instances are equal, and an unset instance never equals a set id; neither
            // path reads Value.
            if (IsDefault)
            {
                return other.IsDefault;
            }
            if (other.IsDefault)
            {
                return false;
            }
            return Value == other.Value;
        }

        /// <summary>
        /// Reads Value, so on an unset instance it throws instead of returning false.
        /// </summary>
        public bool Equals(int i32)
        {
            return Value == i32;
        }

        /// <summary>
        /// A null argument gives false before Value is read; a non-null argument on an unset
        /// instance still throws.
        /// </summary>
        public bool Equals(int? nullableInt32)
        {
            return nullableInt32.HasValue && Value == nullableInt32.Value;
        }

        /// <summary>
        /// The hash is the id itself, 0 when unset, which keeps it consistent with
        /// Equals(ShopDbId), since equal ids hold equal fields.
        /// </summary>
        public override int GetHashCode() => value_doNotReadThisFieldExceptViaProperty;

        public static bool operator ==(ShopDbId left, ShopDbId right) => left.Equals(right);
        public static bool operator !=(ShopDbId left, ShopDbId right) => !left.Equals(right);

        /// <summary>
        /// Each IConvertible member forwards to the int Value, so narrowing follows int rules; for
        /// example, ToByte on an id of 300 throws OverflowException.
        /// </summary>
        bool IConvertible.ToBoolean(IFormatProvider? provider)
            => ((IConvertible)Value).ToBoolean(provider);

        char IConvertible.ToChar(IFormatProvider? provider)
            => ((IConvertible)Value).ToChar(provider);

        sbyte IConvertible.ToSByte(IFormatProvider? provider)
            => ((IConvertible)Value).ToSByte(provider);

        byte IConvertible.ToByte(IFormatProvider? provider)
            => ((IConvertible)Value).ToByte(provider);

        short IConvertible.ToInt16(IFormatProvider? provider)
            => ((IConvertible)Value).ToInt16(provider);

        ushort IConvertible.ToUInt16(IFormatProvider? provider)
            => ((IConvertible)Value).ToUInt16(provider);

        int IConvertible.ToInt32(IFormatProvider? provider)
            => ((IConvertible)Value).ToInt32(provider);

        uint IConvertible.ToUInt32(IFormatProvider? provider)
            => ((IConvertible)Value).ToUInt32(provider);

        long IConvertible.ToInt64(IFormatProvider? provider)
            => ((IConvertible)Value).ToInt64(provider);

        ulong IConvertible.ToUInt64(IFormatProvider? provider)
            => ((IConvertible)Value).ToUInt64(provider);

        float IConvertible.ToSingle(IFormatProvider? provider)
            => ((IConvertible)Value).ToSingle(provider);

        double IConvertible.ToDouble(IFormatProvider? provider)
            => ((IConvertible)Value).ToDouble(provider);

        decimal IConvertible.ToDecimal(IFormatProvider? provider)
            => ((IConvertible)Value).ToDecimal(provider);

        DateTime IConvertible.ToDateTime(IFormatProvider? provider)
            => ((IConvertible)Value).ToDateTime(provider);

        /// <summary>
        /// Reports Int32, the type of the wrapped value.
        /// </summary>
        TypeCode IConvertible.GetTypeCode() => Value.GetTypeCode();
        object IConvertible.ToType(Type conversionType, IFormatProvider? provider)
            => ((IConvertible)Value).ToType(conversionType, provider);

        // This field is named differently from the property it matches in order to signal at each
        // use site where the field is being referenced that we are not honoring the range-
        // limiting behavior of the property.
        private readonly int value_doNotReadThisFieldExceptViaProperty;
    }
}
