/*
 * Gives user keys their own value type so they are compared, hashed and serialized apart from
 * plain strings. Valid text must pass the IsSet test and be shorter than 300 characters; the
 * constructor throws on anything else, while TryCreate returns false. The default instance carries
 * no string: equality and hashing handle it, but reading Value throws.
 */
using Newtonsoft.Json;
using Meldanor.Utility;
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace VelsaVel.Data.WebServices.ShopMonkey.Types
{
    [JsonConverter(typeof(ShopMonkeyIdJsonConverter2<SMUserId, SMUserId.Factory>))]
    [DebuggerDisplay("{" + nameof(DebugDisplay) + "}")]
    public readonly struct SMUserId : IEquatable<SMUserId>, IEquatable<string>, IShopMonkeyEntityId
    {
        /// <summary>
        /// Read directly only by Value and IsDefault; the null check in Value guards
        /// default(SMUserId).
        /// </summary>
        private readonly string value_doNotReadThisFieldExceptViaProperty;

        private static bool IsValidLocationIdString([NotNullWhen(true)] string text)
        {
            return text.IsSet() && text.Length < 300;
        }

        public static bool TryCreate([NotNullWhen(true)] string text, [NotNullWhen(true)] out SMUserId? value)
        {
            if (text != null && IsValidLocationIdString(text))
            {
                value = new SMUserId(text);
                return true;
            }

            value = null;
            return false;
        }

        [return: NotNullIfNotNull("self")]
        public static implicit operator string?(SMUserId? self)
        {
            if (!self.HasValue) return null;
            else return self.GetValueOrDefault().Value;
        }

        /// <summary>
        /// Throws InvalidOperationException when given default(SMUserId), because it reads Value.
        /// </summary>
        public static implicit operator string(SMUserId self) => self.Value;

        public SMUserId(string value)
        {
            if (ArgEx.IsInvalid(value, "value", out var exception)) throw exception;

            if (!IsValidLocationIdString(value))
                throw new ArgumentException("Invalid LocationId value.", nameof(value));

            value_doNotReadThisFieldExceptViaProperty = value;
        }

        public string Value => value_doNotReadThisFieldExceptViaProperty ?? throw new InvalidOperationException("This SMUserId value is invalid.");

        public override string ToString() => Value;

        /// <summary>
        /// Checks IsDefault first, so the debugger view never hits the throwing Value getter.
        /// </summary>
        private string DebugDisplay => IsDefault ? "default(SMUserId)" : $"SMUserId: {Value}";
        private bool IsDefault => value_doNotReadThisFieldExceptViaProperty == null;

        /// <summary>
        /// A string argument is compared as text and an SMUserId as an id; any other type,
        /// including the other id structs, gives false.
        /// </summary>
        public override bool Equals(object obj) => obj switch
        {
            string super => Equals(super),
            SMUserId cust => Equals(cust),
            _ => false,
        };
        public bool Equals(SMUserId other) => IsDefault ? other.IsDefault : !other.IsDefault && Equals(other.Value);

        /// <summary>
        /// An empty string counts as equal to the default id, so default.Equals("") is true while
        /// any constructed id gives false.
        /// </summary>
        public bool Equals(string super) => string.IsNullOrEmpty(super) ? IsDefault : StringComparer.Ordinal.Equals(Value, super);

        public override int GetHashCode() => IsDefault ? 0 : StringComparer.Ordinal.GetHashCode(Value);

        /// <summary>
        /// Both operators defer to Equals, so default == default is true.
        /// </summary>
        public static bool operator ==(SMUserId left, SMUserId right) => left.Equals(right);
        public static bool operator !=(SMUserId left, SMUserId right) => !left.Equals(right);

        internal readonly struct Factory : IShopMonkeyEntityIdFactory<SMUserId>
        {
            public bool TryCreate([NotNullWhen(true)] string? text, [NotNullWhen(true)] out SMUserId? value) => SMUserId.TryCreate(text, out value);
        }
    }
}
