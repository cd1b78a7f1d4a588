/*
 * Holds a company identifier as a checked string in a read-only value type, with ordinal equality,
 * implicit conversion to string, and a JSON converter paired with the nested Factory. The
 * constructor throws on bad text, and TryCreate runs the same check without throwing.
 * default(SMCompanyId) holds no string: Value, ToString and the non-nullable string conversion
 * throw on it, while equality and hashing treat it as a case of its own.
 */
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;
using Meldanor.Utility;

namespace VelsaVel.Data.WebServices.ShopMonkey.Types;

[JsonConverter(typeof(ShopMonkeyIdJsonConverter2<SMCompanyId, SMCompanyId.Factory>))]
[DebuggerDisplay("{DebugDisplay}")]
public readonly struct SMCompanyId : IEquatable<SMCompanyId>, IEquatable<string>
    , IShopMonkeyEntityId
{
    /// <summary>
    /// This field is null only in default(SMCompanyId), since the constructor stores only text that
    /// passed its checks; IsDefault tests it and Value guards it.
    /// </summary>
    readonly string? value_doNotReadThisFieldExceptViaProperty;

    static bool IsValidLocationIdString([NotNullWhen(true)] string? text)
    {
        // The length must be under 300, so a 299-character text passes and a 300-character text
        // fails.
        return text.IsSet()   &&   text.Length < 300;
    }

    public static bool TryCreate([NotNullWhen(true)] string? text, [NotNullWhen(true)] out SMCompanyId? value)
    {
        if (text != null   &&   IsValidLocationIdString(text))
        {
            value = new(text);
            return true;
        }

        value = null;
        return false;
    }

    [return: NotNullIfNotNull(nameof(self))]
    public static implicit operator string? (SMCompanyId? self)
    {
        return !self.HasValue ? null : self.Value.Value;
    }

    public static implicit operator string(SMCompanyId self)
    {
        return self.Value;
    }

    public SMCompanyId(string value)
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
            return value_doNotReadThisFieldExceptViaProperty   ??   throw new InvalidOperationException("This SMCompanyId value is invalid.");
        }
    }

    public override string ToString() => Value;

    string? DebugDisplay => !IsDefault   ?   ("SMCompanyId: " + Value)   :   "default(SMCompanyId)";
    bool IsDefault   =>   value_doNotReadThisFieldExceptViaProperty == null;

    /// <exception cref="InvalidOperationException">When this value is invalid.</exception>
    public override bool Equals(object? obj)
    {
        if (obj is string str)
            return Equals(str);

        if (obj is SMCompanyId typed)
            return Equals(typed);

        return false;
    }

    public bool Equals(SMCompanyId other)
    {
        // Two defaults are equal, and a default never equals a set value. Two set values are
        // compared through Equals(string), using ordinal matching.
        return !IsDefault   ?   (!other.IsDefault   &&   Equals(other.Value))
                            :   other.IsDefault;
    }

    public bool Equals(string? super)
    {
        // A null or empty string matches only a default value. Comparing a non-empty string with a
        // default value throws from Value.
        return !string.IsNullOrEmpty(super)   ?   (StringComparer.Ordinal.Equals(Value, super))
                                              :   IsDefault;
    }

    public override int GetHashCode()
    {
        // A default value hashes to 0, so equal defaults also have equal hashes.
        return !IsDefault   ?   StringComparer.Ordinal.GetHashCode(Value)
                            :   0;
    }

    public static bool operator ==(SMCompanyId left, SMCompanyId right) => left.Equals(right);
    public static bool operator !=(SMCompanyId left, SMCompanyId right) => !left.Equals(right);


    /// <summary>
    /// Makes TryCreate available through the factory interface named in the JsonConverter
    /// attribute's type arguments.
    /// </summary>
    internal readonly struct Factory : IShopMonkeyEntityIdFactory<SMCompanyId>
    {
        public bool TryCreate([NotNullWhen(true)] string? text, [NotNullWhen(true)] out SMCompanyId? value) => SMCompanyId.TryCreate(text, out value);
    }
}
