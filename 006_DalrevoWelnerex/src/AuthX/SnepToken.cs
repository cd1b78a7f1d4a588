/*
 * Issues and checks signed tokens of the form "HTV1." + URL-safe Base64 payload + "." + signature.
 * Create serializes four claims to JSON, encodes them, and appends an HMAC-SHA256 signature
 * computed over the encoded payload text. ReadToken undoes this in a fixed order: size and version
 * checks, splitting, signature check, payload decoding, then claim extraction. It returns a
 * SnepTokenResult whose error code names the first step that failed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using Dalrevo.Welnerex.AuthX.Internal;
using Dalrevo.Welnerex.Dtos;
using Dalrevo.Welnerex.Dtos.Internal;

#nullable enable

namespace Dalrevo.Welnerex.AuthX;

public static class SnepToken
{
    //HTV1.base64urlpayload.base64urlsignature

    // Version identifier without padding chars ("="), appear as "HTV1.".
    private const string TOKEN_V1_HEADER_DOT = "HTV1.";


    // We can validate all other token structure in ReadToken(), like when nonempty and less than 2048.
    public static string Create(DalrevoHmacSha256Key hmacSha256Key, int shopId, ShopDbId shopDbId, DateTimeOffset issuedAt, DateTimeOffset expires)
    {
        if (issuedAt.Year < 1970)
        {
            throw new ArgumentOutOfRangeException(nameof(issuedAt), issuedAt, "New token cannot be issued before the Unix epoch (1970-01-01 00:00Z).");
        }
        // An expiry equal to issuedAt is accepted; only an earlier one throws.
        if (expires < issuedAt)
        {
            throw new ArgumentOutOfRangeException(nameof(expires), expires, "New token cannot expire before it was issued.");
        }

        JObject jsonObj = new JObject();
        jsonObj["shopId"]   = shopId;
        jsonObj["shopDbId"] = shopDbId.Value;
        // Times are stored as whole Unix seconds, so any fraction is lost: an issuedAt of
        // 12:00:00.750 reads back as 12:00:00.
        jsonObj["issuedAt"] = issuedAt.ToUnixTimeSeconds();
        jsonObj["expires"]  = expires.ToUnixTimeSeconds();

        JsonObjectString         payloadJsonUtf16      = JsonObjectString.Serialize(jsonObj);
        byte[]                   payloadJsonUtf8       = payloadJsonUtf16.ToUtf8Bytes();
        Base64UrlString          payloadB64UrlNoPad    = Base64UrlString.Encode(payloadJsonUtf8);
        // TrySplitEnvelopeStructure rejects any payload not starting with "ey". Failing here stops
        // Create from issuing a token that ReadToken could never accept.
        if (!payloadB64UrlNoPad.Value.StartsWith("ey", StringComparison.Ordinal))
            throw new InvalidOperationException("Expected \"ey...\" prefix.");

        // The signature covers the encoded payload string, not the raw JSON bytes, so ReadToken
        // can check it against the same text before decoding.
        Base64UrlString          signatureB64UrlNoPad  = HmacUtility.ComputeHmacSignatureForSnep(hmacSha256Key, payloadB64UrlNoPad);

        string                   token;
        token = TOKEN_V1_HEADER_DOT + payloadB64UrlNoPad.Value + "." + signatureB64UrlNoPad.Value;

        return token;
    }


    public static SnepTokenResult ReadToken(DalrevoHmacSha256Key hmacSha256Key, string token)
    {
        // Rejects null, empty and whitespace-only tokens, and any of 2048 characters or more,
        // before any splitting or hashing.
        if (string.IsNullOrWhiteSpace(token) || token.Length >= 2048)
        {
            return new SnepTokenResult.Failed(SnepTokenError.Empty);
        }
        // We can save most near-empty envelope structures / bogus token egress here by only accepting current version.
        if (!token.StartsWith(TOKEN_V1_HEADER_DOT, StringComparison.Ordinal))
        {
            return new SnepTokenResult.Failed(SnepTokenError.Unrecognized);
        }
        if (!TrySplitEnvelopeStructure(token, out Base64UrlString? payload, out Base64UrlString? signature))
        {
            return new SnepTokenResult.Failed(SnepTokenError.Malformed);
        }
        // The signature is checked before decoding, so unauthenticated payload bytes never reach
        // the UTF-8 decoder or the JSON parser.
        if (!HmacUtility.TryAuthenticateHmacSha256AsSnepToken(hmacSha256Key, payload.Value, signature.Value))
        {
            return new SnepTokenResult.Failed(SnepTokenError.HmacFailure);
        }
        if (!TryDecodePayload(payload.Value, out JObject? jsonObj))
        {
            return new SnepTokenResult.Failed(SnepTokenError.PayloadBase64Error);
        }
        if (!TryGetClaims(jsonObj, out (int shopId, ShopDbId shopDbId, DateTimeOffset issuedAt, DateTimeOffset expires)? payloadProperties))
        {
            return new SnepTokenResult.Failed(SnepTokenError.PayloadJsonError);
        }

        int                                                shopId     = payloadProperties.Value.shopId;
        ShopDbId                                           shopDbId   = payloadProperties.Value.shopDbId;
        DateTimeOffset                                     issuedAt   = payloadProperties.Value.issuedAt;
        DateTimeOffset                                     expires    = payloadProperties.Value.expires;
        // jsonObj still holds the four claims too, so a built dictionary contains them plus the
        // extras. With exactly four properties it stays null and the status is plain OK.
        bool                                               hasOtherProperites = jsonObj.Count > 4;
        IReadOnlyDictionary<string, JToken>?               extensionData      = hasOtherProperites
                                                                              ? jsonObj.ToObject<Dictionary<string, JToken>>()
                                                                              : null;
        return new SnepTokenResult.OK(shopId, shopDbId, issuedAt, expires, extensionData: extensionData);
    }


    private static bool TrySplitEnvelopeStructure(string nonemptyToken,
            [NotNullWhen(true)] out Base64UrlString? payload, [NotNullWhen(true)] out Base64UrlString? signature)
    {
        if (nonemptyToken.StartsWith(TOKEN_V1_HEADER_DOT, StringComparison.Ordinal))
        {
            // For "HTV1.abc.def", Split gives "HTV1", "abc" and "def". Any extra or missing dot
            // changes the count from 3 and fails.
            string[] tokenParts = nonemptyToken.Split('.');
            if (tokenParts.Length == 3)
            {
                string payloadMaybeB64  = tokenParts[1];
                string signatureMaybeB64= tokenParts[2];
                if (Base64UrlString.TryCreate(payloadMaybeB64, out payload))
                {
                    if (Base64UrlString.TryCreate(signatureMaybeB64, out signature))
                    {
                        // On a false return, payload or signature may already be set, so callers
                        // can rely on them only after true.
                        return payloadMaybeB64.StartsWith("ey", StringComparison.Ordinal);
                    }
                }
                else signature = null;
                return false;
            }
        }

        payload   = signature = null;
        return false;
    }


    /// <summary>
    /// Runs three stages: Base64 decoding, strict UTF-8 decoding and JSON parsing. The expected
    /// exceptions of each stage become a false return.
    /// </summary>
    private static bool TryDecodePayload(Base64UrlString payload, [NotNullWhen(true)] out JObject? jsonObj)
    {
        byte[] jsonBytes;
        try
        {
            jsonBytes = payload.Decode();
        }
        catch (ArgumentException )
        {
            jsonObj = null;
            return false;
        }
        catch (FormatException )
        {
            jsonObj = null;
            return false;
        }
        string jsonStr;
        try
        {
            jsonStr = _utf8NoBom.GetString(jsonBytes);
        }
        catch (DecoderFallbackException )
        {
            jsonObj = null;
            return false;
        }
        catch (ArgumentException )
        {
            jsonObj = null;
            return false;
        }

        try
        {
            jsonObj = JsonConvert.DeserializeObject<JObject>(jsonStr);  // Can also return null when no exception is thrown.
            return jsonObj != null;
        }
        catch (JsonException )
        {
            jsonObj = null;
            return false;
        }
        catch (ArgumentException )
        {
            jsonObj = null;
            return false;
        }
    }


    /// <summary>
    /// All four claims must be present and readable at the stated integer widths. The first that is
    /// not returns false, with payload left null.
    /// </summary>
    private static bool TryGetClaims(JObject jsonObj, [NotNullWhen(true)] out (int shopId, ShopDbId shopDbId, DateTimeOffset issuedAt, DateTimeOffset expires)? payload)
    {
        payload     = null;
        if (!jsonObj.TryGetInt32("shopId",   out int? shopId))        return false;
        if (!jsonObj.TryGetInt32("shopDbId", out int? shopDbNumeral)) return false;
        if (!jsonObj.TryGetInt64("issuedAt", out long? issuedAtSecs)) return false;
        if (!jsonObj.TryGetInt64("expires",  out long? expiresSecs))  return false;

        int                   claimsShopId    = shopId.Value;
        ShopDbId              claimsShopDbId  = new ShopDbId(shopDbNumeral.Value);
        // FromUnixTimeSeconds yields a zero offset, so the returned times are in UTC whatever
        // offset Create was given.
        DateTimeOffset        claimsIssuedAt  = DateTimeOffset.FromUnixTimeSeconds(issuedAtSecs.Value);
        DateTimeOffset        claimsExpires   = DateTimeOffset.FromUnixTimeSeconds(expiresSecs.Value);
        payload       = (claimsShopId, claimsShopDbId, claimsIssuedAt, claimsExpires);
        return true;
    }



    /// <summary>
    /// Has the same settings as Encoding2.Utf8NoBom, so invalid payload bytes throw instead of
    /// becoming replacement characters.
    /// </summary>
    private static readonly UTF8Encoding _utf8NoBom = new UTF8Encoding(encoderShouldEmitUTF8Identifier: false, throwOnInvalidBytes: true);
}
