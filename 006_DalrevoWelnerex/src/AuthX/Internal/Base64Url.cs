/*
 * Decodes URL-safe Base64 into bytes, with or without padding, and reports invalid input as null
 * or false instead of throwing.
 */
using System;
using System.Diagnostics.CodeAnalysis;

#nullable enable

namespace Dalrevo.Welnerex.AuthX.Internal;

public static class Base64Url
{
    public static bool TryToBytes(string b64Url, [NotNullWhen(true)] out byte[]? bytes)
    {
        return (bytes = TryToBytes(b64Url)) != null;
    }

    public static byte[]? TryToBytes(string? /*(or base64)*/ b64Url)
    {
        if (b64Url == null)
        {
            return null;
        }
        string b64 = b64Url.Replace('_','/').Replace('-','+');
        int remainder = (b64.Length % 4);
        // Example: "ab" has remainder 2 and becomes "ab==". Remainder 1 gets no padding, then
        // fails to decode and returns null.
        if (remainder != 0)  // Is not divisible by 4, so lacking "=" padding; add them.
        {
            if      (remainder == 2)  b64 += "==";
            else if (remainder == 3)  b64 +=  "=";
        }
        try
        {
            byte[] bytes = Convert.FromBase64String(b64);
            return bytes;
        }
        catch (Exception ex) when (ex is FormatException || ex is ArgumentException)
        {
            return null;
        }
    }
}
