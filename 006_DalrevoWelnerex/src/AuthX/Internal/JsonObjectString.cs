using System;
using Newtonsoft.Json.Linq;

namespace Dalrevo.Welnerex.AuthX.Internal;

/// <summary>
/// The underlying object value is the JSON equivalent of `{}`.
/// </summary>
/// <remarks>
/// I require this type due to `JObject` being mutable.
/// </remarks>
public readonly struct JsonObjectString : IEquatable<JsonObjectString>
{
    public static JsonObjectString Serialize(JObject jsonObj)
    {
        if (jsonObj is null)
            throw new ArgumentNullException(nameof(jsonObj));

        // JObject contains custom handling to go directly to string (rather than through their own JSON object impl)
        // So it will not go through default (``) or it will except: `Unsupported type: Newtonsoft.Json.Linq.JObject.`
        var json = Newtonsoft.Json.JsonConvert.SerializeObject(
            jsonObj, 
            // Required to get the compact version
            //  otherwise the JSON will be spaced with `\r\n`.
            Newtonsoft.Json.Formatting.None);

        return new JsonObjectString(json);
    }

    // Deliberately private; instances are created via Serialize.
    private JsonObjectString(string json)
    {
        if (json is null)
            throw new ArgumentNullException(nameof(json));
        if (string.IsNullOrWhiteSpace(json))
            throw new ArgumentException(message: "Value cannot be null, empty, nor whitespace.", nameof(json));
        // The whitespace check above guarantees at least one char, so indexing is in range. Only
        // the outer chars are checked, not the content.
        var hasJsonObjectBraces = json[0] is '{' &&
                                  json[json.Length - 1] is '}';
        if (!hasJsonObjectBraces)
            throw new ArgumentException(message: "Value must have outer JSON braces.", nameof(json));

        Value = json;
    }

    public string Value { get; }

    public T DeserializeTo<T>()
    {
        var result = Newtonsoft.Json.JsonConvert.DeserializeObject<T>(Value);

        // This throws rather than returning null, so callers can rely on a non-null result.
        if (result is null)
            throw new Newtonsoft.Json.JsonException(message: "Value deserialized to null.");

        return result;
    }

    /// <summary>
    /// Avoid using this method and prefer mutation via <see cref="DeserializeTo{T}"/>.
    /// </summary>
    /// <remarks>
    /// Use only when absolutely necessary, the <see cref="JObject"/> is mutable
    ///  and so you can unexpectedly mutate locations where you are expecting immutable.
    /// That said, this isn't a big deal because every single use is as a copy.
    /// </remarks>
    public JObject ToJObject() => JObject.Parse(Value);

    public override string ToString() => Value;

    public byte[] ToUtf8Bytes() => Encoding2.Utf8NoBom.GetBytes(Value);

    #region Equals

    public override bool Equals(object? obj) => obj is JsonObjectString objStr && Equals(objStr);

    /// <summary>
    /// This compares text, so the same properties in a different order, like {"a":1,"b":2} and
    /// {"b":2,"a":1}, are not equal.
    /// </summary>
    public bool Equals(JsonObjectString other) => 
        StringComparer.Ordinal.Equals(Value, other.Value);

    /// <summary>
    /// default(JsonObjectString) skips the constructor and leaves Value null. The guard keeps
    /// hashing from throwing, and two defaults compare equal with hash 0.
    /// </summary>
    public override int GetHashCode() => string.IsNullOrEmpty(Value)
        ? 0
        : StringComparer.Ordinal.GetHashCode(Value);

    public static bool operator ==(JsonObjectString left, JsonObjectString right) => left.Equals(right);

    public static bool operator !=(JsonObjectString left, JsonObjectString right) => !left.Equals(right);

    #endregion
}
