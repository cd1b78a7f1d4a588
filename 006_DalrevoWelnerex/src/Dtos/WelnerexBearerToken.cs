using System;

namespace Dalrevo.Welnerex.Dtos;

/// <remarks>
/// For technical information: https://www.oauth.com/oauth2-servers/access-tokens/access-token-response/
/// </remarks>
public readonly struct WelnerexBearerToken : IEquatable<WelnerexBearerToken>
{
    private readonly string tokenValue;

    /// <summary>
    /// Accepts 1 to 2096 chars with at least one non-whitespace char, so 2096 passes and 2097
    /// throws.
    /// </summary>
    public WelnerexBearerToken(string value)
    {
        // String checks for required properties. 
        if (string.IsNullOrWhiteSpace(value))
            throw new ArgumentException(message: "Value cannot be null, empty, nor whitespace.", nameof(value));

        // For older token specs, there is a limit here. This is an arbitrary limit, but it's absurdly large.
        if (value.Length > 2096) throw new ArgumentException(message: "Value cannot exceed 2096 chars in length.", nameof(value));

        tokenValue = value;
    }

    /// <summary>
    /// default(WelnerexBearerToken) skips the constructor and leaves the field null. Value throws in
    /// that case, while ToString shows "(null)" instead.
    /// </summary>
    public string Value => tokenValue ??
                           throw new InvalidOperationException(message: "Object is in an invalid state.");

    public override string ToString() => tokenValue ?? "(null)";
            
    #region Equals 

    public override bool Equals(object? obj) => obj is WelnerexBearerToken hBt && Equals(hBt);

    public bool Equals(WelnerexBearerToken other) =>
        StringComparer.Ordinal.Equals(tokenValue, other.tokenValue);

    public override int GetHashCode()
    {
        // Null maps to 0 so two default tokens, which compare equal, share a hash.
        if (tokenValue is not null)
            return StringComparer.Ordinal.GetHashCode(tokenValue);

        return 0;
    }

    public static bool operator ==(WelnerexBearerToken left, WelnerexBearerToken right) => left.Equals(right);

    public static bool operator !=(WelnerexBearerToken left, WelnerexBearerToken right) => !left.Equals(right);

    #endregion
}
