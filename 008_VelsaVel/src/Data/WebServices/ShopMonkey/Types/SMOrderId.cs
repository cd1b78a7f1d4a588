/*
 * Holds an order key as a distinct readonly struct. It turns into a string implicitly, but a
 * string must go through the constructor or TryCreate to become one. JSON reading and writing go
 * to the converter named in the attribute, which is given the nested Factory as its creation hook.
 * A default(SMOrderId) has no string and throws wherever its text is needed.
 */
using Newtonsoft.Json;
using Meldanor.Utility;
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace VelsaVel.Data.WebServices.ShopMonkey.Types
{
    [JsonConverter(typeof(ShopMonkeyIdJsonConverter2<SMOrderId, SMOrderId.Factory>))]
    [DebuggerDisplay("{" + nameof(DebugDisplay) + "}")]
    public readonly struct SMOrderId : IEquatable<SMOrderId>, IEquatable<string>, IShopMonkeyEntityId
    {
        /// <summary>
        /// Null only in default(SMOrderId); a constructed id always holds a string that passed
        /// validation.
        /// </summary>
        private readonly string value_doNotReadThisFieldExceptViaProperty;

        private static bool IsValidLocationIdString([NotNullWhen(true)] string text)
        {
            return text.IsSet() && text.Length < 300;
        }

        public static bool TryCreate([NotNullWhen(true)] string text, [NotNullWhen(true)] out SMOrderId? value)
        {
            // The explicit null test comes first, so the length check is never reached with null.
            if (text != null && IsValidLocationIdString(text))
            {
                value = new SMOrderId(text);
                return true;
            }

            value = null;
            return false;
        }

        [return: NotNullIfNotNull("self")]
        public static implicit operator string?(SMOrderId? self)
        {
            // A null nullable id maps to null, but a non-null default instance still throws
            // through Value.
            if (!self.HasValue) return null;
            else return self.GetValueOrDefault().Value;
        }

        public static implicit operator string(SMOrderId self) => self.Value;

        public SMOrderId(string value)
        {
            // Runs before the length rule; both failures surface as exceptions, unlike TryCreate.
            if (ArgEx.IsInvalid(value, "value", out var exception)) throw exception;

            if (!IsValidLocationIdString(value))
                throw new ArgumentException("Invalid LocationId value.", nameof(value));

            value_doNotReadThisFieldExceptViaProperty = value;
        }

        public string Value => value_doNotReadThisFieldExceptViaProperty ?? throw new InvalidOperationException("This SMOrderId value is invalid.");

        public override string ToString() => Value;

        private string DebugDisplay => IsDefault ? "default(SMOrderId)" : $"SMOrderId: {Value}";
        private bool IsDefault => value_doNotReadThisFieldExceptViaProperty == null;

        public override bool Equals(object obj) => obj switch
        {
            string super => Equals(super),
            SMOrderId cust => Equals(cust),
            _ => false,
        };
        public bool Equals(SMOrderId other) => IsDefault ? other.IsDefault : !other.IsDefault && Equals(other.Value);

        public bool Equals(string super) => string.IsNullOrEmpty(super) ? IsDefault : StringComparer.Ordinal.Equals(Value, super);

        public override int GetHashCode() => IsDefault ? 0 : StringComparer.Ordinal.GetHashCode(Value);

        public static bool operator ==(SMOrderId left, SMOrderId right) => left.Equals(right);
        public static bool operator !=(SMOrderId left, SMOrderId right) => !left.Equals(right);

        internal readonly struct Factory : IShopMonkeyEntityIdFactory<SMOrderId>
        {
            /// <summary>
            /// Forwards to the static TryCreate so generic code holding only the type argument can
            /// build ids.
            /// </summary>
            public bool TryCreate([NotNullWhen(true)] string? text, [NotNullWhen(true)] out SMOrderId? value) => SMOrderId.TryCreate(text, out value);
        }
    }
}
