/*
 * Represents a vehicle key as a readonly struct wrapping one string, with ordinal equality and
 * matching hashing. It becomes a string implicitly, and the JSON converter attribute uses the
 * nested Factory to build instances from text. Building one validates the text, either throwing
 * from the constructor or returning false from TryCreate. default(SMVehicleId) is the only
 * instance without text.
 */
using Newtonsoft.Json;
using Meldanor.Utility;
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace VelsaVel.Data.WebServices.ShopMonkey.Types
{
    /// <summary>
    /// The nested Factory is passed as the second type argument, which pairs the converter with
    /// TryCreate.
    /// </summary>
    [JsonConverter(typeof(ShopMonkeyIdJsonConverter2<SMVehicleId, SMVehicleId.Factory>))]
    [DebuggerDisplay("{" + nameof(DebugDisplay) + "}")]
    public readonly struct SMVehicleId : IEquatable<SMVehicleId>, IEquatable<string>, IShopMonkeyEntityId
    {
        private readonly string value_doNotReadThisFieldExceptViaProperty;

        private static bool IsValidLocationIdString([NotNullWhen(true)] string text)
        {
            return text.IsSet() && text.Length < 300;
        }

        /// <summary>
        /// Example: a 300-character string yields false and a null value, while a 12-character one
        /// that passes IsSet yields a new id.
        /// </summary>
        public static bool TryCreate([NotNullWhen(true)] string text, [NotNullWhen(true)] out SMVehicleId? value)
        {
            if (text != null && IsValidLocationIdString(text))
            {
                value = new SMVehicleId(text);
                return true;
            }

            value = null;
            return false;
        }

        [return: NotNullIfNotNull("self")]
        public static implicit operator string?(SMVehicleId? self)
        {
            if (!self.HasValue) return null;
            else return self.GetValueOrDefault().Value;
        }

        public static implicit operator string(SMVehicleId self) => self.Value;

        /// <summary>
        /// Every path that stores text runs through here, which keeps the field either null or
        /// validated.
        /// </summary>
        public SMVehicleId(string value)
        {
            if (ArgEx.IsInvalid(value, "value", out var exception)) throw exception;

            if (!IsValidLocationIdString(value))
                throw new ArgumentException("Invalid LocationId value.", nameof(value));

            value_doNotReadThisFieldExceptViaProperty = value;
        }

        public string Value => value_doNotReadThisFieldExceptViaProperty ?? throw new InvalidOperationException("This SMVehicleId value is invalid.");

        /// <summary>
        /// Throws on default(SMVehicleId), since it returns Value.
        /// </summary>
        public override string ToString() => Value;

        private string DebugDisplay => IsDefault ? "default(SMVehicleId)" : $"SMVehicleId: {Value}";
        private bool IsDefault => value_doNotReadThisFieldExceptViaProperty == null;

        public override bool Equals(object obj) => obj switch
        {
            string super => Equals(super),
            SMVehicleId cust => Equals(cust),
            _ => false,
        };
        /// <summary>
        /// A default equals only another default; two constructed ids compare their text ordinally.
        /// </summary>
        public bool Equals(SMVehicleId other) => IsDefault ? other.IsDefault : !other.IsDefault && Equals(other.Value);

        public bool Equals(string super) => string.IsNullOrEmpty(super) ? IsDefault : StringComparer.Ordinal.Equals(Value, super);

        /// <summary>
        /// Returns zero for the default and the ordinal hash otherwise, consistent with Equals.
        /// </summary>
        public override int GetHashCode() => IsDefault ? 0 : StringComparer.Ordinal.GetHashCode(Value);

        public static bool operator ==(SMVehicleId left, SMVehicleId right) => left.Equals(right);
        public static bool operator !=(SMVehicleId left, SMVehicleId right) => !left.Equals(right);

        internal readonly struct Factory : IShopMonkeyEntityIdFactory<SMVehicleId>
        {
            public bool TryCreate([NotNullWhen(true)] string? text, [NotNullWhen(true)] out SMVehicleId? value) => SMVehicleId.TryCreate(text, out value);
        }
    }
}
