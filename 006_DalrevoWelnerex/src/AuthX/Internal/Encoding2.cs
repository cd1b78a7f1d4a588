/*
 * A shared UTF-8 encoding that writes no byte order mark and throws on invalid bytes.
 */
using System.Text;

#nullable enable

namespace Dalrevo.Welnerex.AuthX.Internal;

public static class Encoding2
{
    public static UTF8Encoding Utf8NoBom { get; } = new UTF8Encoding(encoderShouldEmitUTF8Identifier: false, throwOnInvalidBytes: true);
}
