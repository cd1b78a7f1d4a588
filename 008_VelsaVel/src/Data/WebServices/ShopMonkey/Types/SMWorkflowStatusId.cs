/*
 * Types workflow status keys as a readonly struct over a single string, kept apart from other ids
 * and from plain strings. Text reaches it through the constructor, TryCreate or the nested Factory
 * that the JSON converter attribute is given, and all three share one validation rule. Reading it
 * back uses an implicit string conversion or Value, and both throw on default(SMWorkflowStatusId).
 */
using Newtonsoft.Json;
using Meldanor.Utility;
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace VelsaVel.Data.WebServices.ShopMonkey.Types
{
    [JsonConverter(typeof(ShopMonkeyIdJsonConverter2<SMWorkflowStatusId, SMWorkflowStatusId.Factory>))]
    [DebuggerDisplay("{" + nameof(DebugDisplay) + "}")]
    public readonly struct SMWorkflowStatusId : IEquatable<SMWorkflowStatusId>, IEquatable<string>, IShopMonkeyEntityId
    {
        private readonly string value_doNotReadThisFieldExceptViaProperty;

        private static bool IsValidLocationIdString([NotNullWhen(true)] string text)
        {
            // Accepts only text that passes IsSet and is under 300 characters long.
            return text.IsSet() && text.Length < 300;
        }

        /// <summary>
        /// Non-throwing counterpart to the constructor: returns false plus a null value when the
        /// text fails.
        /// </summary>
        public static bool TryCreate([NotNullWhen(true)] string text, [NotNullWhen(true)] out SMWorkflowStatusId? value)
        {
            if (text != null && IsValidLocationIdString(text))
            {
                value = new SMWorkflowStatusId(text);
                return true;
            }

            value = null;
            return false;
        }

        [return: NotNullIfNotNull("self")]
        public static implicit operator string?(SMWorkflowStatusId? self)
        {
            // Returns null only for a missing nullable; a present default instance throws through
            // Value.
            if (!self.HasValue) return null;
            else return self.GetValueOrDefault().Value;
        }

        public static implicit operator string(SMWorkflowStatusId self) => self.Value;

        public SMWorkflowStatusId(string value)
        {
            if (ArgEx.IsInvalid(value, "value", out var exception)) throw exception;

            if (!IsValidLocationIdString(value))
                throw new ArgumentException("Invalid LocationId value.", nameof(value));

            value_doNotReadThisFieldExceptViaProperty = value;
        }

        /// <summary>
        /// The guard turns an empty default struct into an InvalidOperationException instead of a
        /// null string.
        /// </summary>
        public string Value => value_doNotReadThisFieldExceptViaProperty ?? throw new InvalidOperationException("This SMWorkflowStatusId value is invalid.");

        public override string ToString() => Value;

        private string DebugDisplay => IsDefault ? "default(SMWorkflowStatusId)" : $"SMWorkflowStatusId: {Value}";
        private bool IsDefault => value_doNotReadThisFieldExceptViaProperty == null;

        /// <summary>
        /// Matches strings and same-typed ids only; every other object, null included, yields
        /// false.
        /// </summary>
        public override bool Equals(object obj) => obj switch
        {
            string super => Equals(super),
            SMWorkflowStatusId cust => Equals(cust),
            _ => false,
        };
        /// <summary>
        /// Tracing: default against default is true, default against "A" is false, and "A" against
        /// "A" is true through the ordinal comparison.
        /// </summary>
        public bool Equals(SMWorkflowStatusId other) => IsDefault ? other.IsDefault : !other.IsDefault && Equals(other.Value);

        public bool Equals(string super) => string.IsNullOrEmpty(super) ? IsDefault : StringComparer.Ordinal.Equals(Value, super);

        public override int GetHashCode() => IsDefault ? 0 : StringComparer.Ordinal.GetHashCode(Value);

        public static bool operator ==(SMWorkflowStatusId left, SMWorkflowStatusId right) => left.Equals(right);
        public static bool operator !=(SMWorkflowStatusId left, SMWorkflowStatusId right) => !left.Equals(right);

        internal readonly struct Factory : IShopMonkeyEntityIdFactory<SMWorkflowStatusId>
        {
            public bool TryCreate([NotNullWhen(true)] string? text, [NotNullWhen(true)] out SMWorkflowStatusId? value) => SMWorkflowStatusId.TryCreate(text, out value);
        }
    }
}
