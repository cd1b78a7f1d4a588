/*
 * Wraps a customer key string in its own value type, which converts implicitly to string but never
 * from one. Ids come from the throwing constructor or from TryCreate, and JSON passes through the
 * attribute's converter together with the nested Factory. A default(SMCustomerId) carries a null
 * field, and Value, ToString and the string conversions reject it by throwing.
 */
using Newtonsoft.Json;
using Meldanor.Utility;
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace VelsaVel.Data.WebServices.ShopMonkey.Types
{
    [JsonConverter(typeof(ShopMonkeyIdJsonConverter2<SMCustomerId, SMCustomerId.Factory>))]
    [DebuggerDisplay("{" + nameof(DebugDisplay) + "}")]
    public readonly struct SMCustomerId : IEquatable<SMCustomerId>, IEquatable<string>, IShopMonkeyEntityId
    {
        private readonly string value_doNotReadThisFieldExceptViaProperty;

        private static bool IsValidLocationIdString([NotNullWhen(true)] string text)
        {
            // Strings of 300 characters or more are rejected, while 299 passes.
            return text.IsSet() && text.Length < 300;
        }

        /// <summary>
        /// Returns false with a null value instead of throwing; on success the constructor repeats
        /// the same checks.
        /// </summary>
        public static bool TryCreate([NotNullWhen(true)] string text, [NotNullWhen(true)] out SMCustomerId? value)
        {
            if (text != null && IsValidLocationIdString(text))
            {
                value = new SMCustomerId(text);
                return true;
            }

            value = null;
            return false;
        }

        [return: NotNullIfNotNull("self")]
        public static implicit operator string?(SMCustomerId? self)
        {
            if (!self.HasValue) return null;
            else return self.GetValueOrDefault().Value;
        }

        public static implicit operator string(SMCustomerId self) => self.Value;

        public SMCustomerId(string value)
        {
            if (ArgEx.IsInvalid(value, "value", out var exception)) throw exception;

            if (!IsValidLocationIdString(value))
                throw new ArgumentException("Invalid LocationId value.", nameof(value));

            value_doNotReadThisFieldExceptViaProperty = value;
        }

        /// <summary>
        /// Throws for default(SMCustomerId) rather than handing back null.
        /// </summary>
        public string Value => value_doNotReadThisFieldExceptViaProperty ?? throw new InvalidOperationException("This SMCustomerId value is invalid.");

        public override string ToString() => Value;

        private string DebugDisplay => IsDefault ? "default(SMCustomerId)" : $"SMCustomerId: {Value}";
        private bool IsDefault => value_doNotReadThisFieldExceptViaProperty == null;

        public override bool Equals(object obj) => obj switch
        {
            string super => Equals(super),
            SMCustomerId cust => Equals(cust),
            _ => false,
        };
        /// <summary>
        /// Two defaults are equal, and a default never equals a constructed id; otherwise the
        /// ordinal string check decides.
        /// </summary>
        public bool Equals(SMCustomerId other) => IsDefault ? other.IsDefault : !other.IsDefault && Equals(other.Value);

        /// <summary>
        /// Null or "" matches only the default instance; otherwise case matters, so "Ab" differs
        /// from "ab".
        /// </summary>
        public bool Equals(string super) => string.IsNullOrEmpty(super) ? IsDefault : StringComparer.Ordinal.Equals(Value, super);

        /// <summary>
        /// Returns zero for the default and the ordinal hash otherwise, so equal ids always hash
        /// alike.
        /// </summary>
        public override int GetHashCode() => IsDefault ? 0 : StringComparer.Ordinal.GetHashCode(Value);

        public static bool operator ==(SMCustomerId left, SMCustomerId right) => left.Equals(right);
        public static bool operator !=(SMCustomerId left, SMCustomerId right) => !left.Equals(right);

        internal readonly struct Factory : IShopMonkeyEntityIdFactory<SMCustomerId>
        {
            public bool TryCreate([NotNullWhen(true)] string? text, [NotNullWhen(true)] out SMCustomerId? value) => SMCustomerId.TryCreate(text, out value);
        }
    }
}
