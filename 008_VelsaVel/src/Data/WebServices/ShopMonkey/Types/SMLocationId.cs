/*
 * Holds a location identifier as a checked string in a read-only value type, with ordinal
 * equality, implicit conversion to string, and a JSON converter paired with the nested Factory.
 * Building one with new throws on bad text, while TryCreate reports failure as false with a null
 * out value. default(SMLocationId) holds no string: Value, ToString and the non-nullable string
 * conversion throw on it, while Equals, the operators and GetHashCode accept it.
 */
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;
using Meldanor.Utility;

namespace VelsaVel.Data.WebServices.ShopMonkey.Types;

[JsonConverter(typeof(ShopMonkeyIdJsonConverter2<SMLocationId, SMLocationId.Factory>))]
[DebuggerDisplay("{DebugDisplay}")]
public readonly struct SMLocationId : IEquatable<SMLocationId>, IEquatable<string>
    , IShopMonkeyEntityId
{
    /// <summary>
    /// This field is null only for default(SMLocationId), because the constructor assigns it only
    /// after the text passes both checks.
    /// </summary>
    readonly string? value_doNotReadThisFieldExceptViaProperty;

    static bool IsValidLocationIdString([NotNullWhen(true)] string? text)
    {
        // Accepts lengths up to 299 characters, so a 300-character id is rejected here.
        return text.IsSet()   &&   text.Length < 300;
    }

    public static bool TryCreate([NotNullWhen(true)] string? text, [NotNullWhen(true)] out SMLocationId? value)
    {
        // On rejection the out value is null rather than default(SMLocationId), which keeps the
        // throwing default state out of callers' hands.
        if (text != null   &&   IsValidLocationIdString(text))
        {
            value = new(text);
            return true;
        }

        value = null;
        return false;
    }

    [return: NotNullIfNotNull(nameof(self))]
    public static implicit operator string? (SMLocationId? self)
    {
        return !self.HasValue ? null : self.Value.Value;
    }

    public static implicit operator string(SMLocationId self)
    {
        return self.Value;
    }

    public SMLocationId(string value)
    {
        if (ArgEx.IsInvalid(value, nameof(value), out var argEx))
            throw argEx;
        if (!IsValidLocationIdString(value))
            throw new ArgumentException("Invalid LocationId value.", nameof(value));

        value_doNotReadThisFieldExceptViaProperty = value;
    }

    /// <exception cref="InvalidOperationException"/>
    public string Value
    {
        get
        {
            return value_doNotReadThisFieldExceptViaProperty   ??   throw new InvalidOperationException("This SMLocationId value is invalid.");
        }
    }

    public override string ToString() => Value;

    string? DebugDisplay => !IsDefault   ?   ("SMLocationId: " + Value)   :   "default(SMLocationId)";
    bool IsDefault   =>   value_doNotReadThisFieldExceptViaProperty == null;

    /// <exception cref="InvalidOperationException">When this value is invalid.</exception>
    public override bool Equals(object? obj)
    {
        if (obj is string str)
            return Equals(str);

        if (obj is SMLocationId typed)
            return Equals(typed);

        return false;
    }

    public bool Equals(SMLocationId other)
    {
        // Set values compare by their strings. A default value equals only another default, and
        // this branch reads no Value, so it cannot throw.
        return !IsDefault   ?   (!other.IsDefault   &&   Equals(other.Value))
                            :   other.IsDefault;
    }

    public bool Equals(string? super)
    {
        // A null or empty string counts as matching a default value. A non-empty string against a
        // default throws InvalidOperationException from Value.
        return !string.IsNullOrEmpty(super)   ?   (StringComparer.Ordinal.Equals(Value, super))
                                              :   IsDefault;
    }

    public override int GetHashCode()
    {
        // Zero is the hash for a default value, which matches default equality; set values use the
        // ordinal string hash.
        return !IsDefault   ?   StringComparer.Ordinal.GetHashCode(Value)
                            :   0;
    }

    public static bool operator ==(SMLocationId left, SMLocationId right) => left.Equals(right);
    public static bool operator !=(SMLocationId left, SMLocationId right) => !left.Equals(right);


    internal readonly struct Factory : IShopMonkeyEntityIdFactory<SMLocationId>
    {
        public bool TryCreate([NotNullWhen(true)] string? text, [NotNullWhen(true)] out SMLocationId? value) => SMLocationId.TryCreate(text, out value);
    }
}
