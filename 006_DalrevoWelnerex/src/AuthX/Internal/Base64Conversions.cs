/*
 * Converts between standard Base64 text and the padless URL-safe alphabet, and does length
 * arithmetic on Base64 character counts. ToBase64Url strips the padding and swaps '+' and '/' for
 * '-' and '_'. ToBase64 swaps them back and restores the padding from the length modulo 4. Both
 * expect input that is already valid and check nothing beyond null.
 */
using System;
using System.Text;


#nullable enable

namespace Dalrevo.Welnerex.AuthX.Internal;

internal static class Base64Conversions
{
    /// <summary>
    /// Counts three octets for each full group of four sextets, plus the leftover sextets one for
    /// one. For 10 sextets: 10 / 4 = 2, 2 * 3 = 6, 10 % 4 = 2, result 8.
    /// </summary>
    public static int DetermineOctetLength(int sextets)
    {
        int   intDiv  = sextets / 4 ;
        int   times3  = intDiv  * 3 ;
        int   modulo  = sextets % 4 ;
        int   length  = times3  + modulo ;

        return length;
    }


    public static Base64UrlString ToBase64Url(string /*must be*/ validB64, int paddingLength)
    {
        if (validB64 == null)
        {
            throw new ArgumentNullException(nameof(validB64));
        }

        // Input shorter than 1024 characters takes the TrimEnd path, which ignores paddingLength
        // and removes every trailing '='.
        if (validB64.Length < 1024)
        {
            return ToShortBase64Url(validB64, paddingLength);
        }

        int               pl      = paddingLength;
        StringBuilder     b       = new StringBuilder(validB64);
        // For longer input, the caller's paddingLength alone decides how many trailing characters
        // are cut, so it must equal the real padding count.
        if (pl > 0)
        {
            b.Length = (b.Length - pl);  // 1 <= n <= 2
        }
        _ = b.Replace('+', '-')
             .Replace('/', '_');

        string            s       = b.ToString();
        Base64UrlString   value   = new Base64UrlString(s);

        return value;
    }

    private static Base64UrlString ToShortBase64Url(string b64, int _)
    {
        string s = b64.TrimEnd('=').Replace('+','-').Replace('/','_');

        var value = new Base64UrlString(s);

        return value;
    }

    public static Base64String ToBase64(string /*must be*/ validB64Url)
    {
        if (validB64Url == null)
        {
            throw new ArgumentNullException(nameof(validB64Url));
        }

        int      length    = validB64Url.Length;
        // Remainder 2 needs "==" and remainder 3 needs "=". For example, a 6-character input gets
        // two pads and reaches 8. Remainders 0 and 1 add nothing.
        int      remainder = (length % 4);
        var      padLength = (remainder == 2) ?  2
                            :(remainder == 3) ?  1
                            :                    0
                            ;
        // The capacity is preset to the final length, so appending the padding needs no
        // reallocation.
        StringBuilder
                 b         = new StringBuilder(validB64Url, length + padLength);
        _ = b.Replace('_','/').Replace('-','+');
        if (padLength == 2)
        {
            _ = b.Append('=').Append('=');
        }
        else if (padLength == 1)
        {
            _ = b.Append('=');
        }
        string   s = b.ToString();

        return new Base64String(s);
    }
}
