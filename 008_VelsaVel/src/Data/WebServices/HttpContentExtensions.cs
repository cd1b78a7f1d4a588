namespace VelsaVel.Data.WebServices;

using Sfcd.Utility.Reflection;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;
using System.Text;

/// <summary>
/// Provides extension methods for <see cref="HttpContent" />.
/// </summary>
internal static partial class HttpContentExtensions
{
    #region byte array content

    /// <summary>
    /// Reads the private buffer, count and offset fields of ByteArrayContent through reflection, so
    /// the bytes are exposed without being copied through a stream.
    /// </summary>
    private static void GetByteArrayContentFields(
        ByteArrayContent content,
        out byte[] bytes,
        out int count,
        out int offset)
    {
        if (content == null)
        {
            throw new ArgumentNullException(nameof(content));
        }

        bytes = ReflectedField<ByteArrayContent, _Content, byte[]>.Get(content) ?? throw new InvalidOperationException("ByteArrayContent.content is null.");
        count = ReflectedField<ByteArrayContent, _Count, int>.Get(content);
        offset = ReflectedField<ByteArrayContent, _Offset, int>.Get(content);
    }

    /// <summary>
    /// Gets the bytes of a byte array HTTP content object as a span.
    /// </summary>
    /// <param name="content">The byte array HTTP content.</param>
    /// <returns>The bytes of the content.</returns>
    public static ReadOnlySpan<byte> GetBytesAsSpan(
        this ByteArrayContent content)
    {
        byte[] bytes;
        int count;
        int offset;
        GetByteArrayContentFields(content, out bytes, out count, out offset);
        // Only the offset..offset+count window is exposed, because the content may cover just part
        // of the array it holds.
        return new ReadOnlySpan<byte>(bytes, offset, count);
    }

    /// <summary>
    /// Gets the bytes of a byte array HTTP content object as an array segment.
    /// </summary>
    /// <param name="content">The byte array HTTP content.</param>
    /// <returns>The bytes of the content.</returns>
    public static ArraySegment<byte> GetBytesAsSegment(
        this ByteArrayContent content)
    {
        byte[] bytes;
        int count;
        int offset;
        GetByteArrayContentFields(content, out bytes, out count, out offset);
        return new ArraySegment<byte>(bytes, offset, count);
    }

    #endregion

    #region string content

    /// <summary>
    /// Gets the string content of a HttpContent object, depending on its type.
    /// </summary>
    /// <param name="httpContent">The HTTP content.</param>
    /// <param name="value">Used to return the string content.</param>
    /// <returns><c>true</c> if the content is a string; <c>false</c> if it is not.</returns>
    public static bool TryGetStringContent(
        [NotNullWhen(true)] this HttpContent httpContent,
        [NotNullWhen(true)] out string? value)
    {
        if (httpContent == null)
        {
            value = null;
            return false;
        }

        if (httpContent is ByteArrayContent byteArrayContent)
        {
            byte[] bytes;
            int count;
            int offset;
            GetByteArrayContentFields(byteArrayContent, out bytes, out count, out offset);
            // Guards the values read by reflection before they are used as indexes.
            if (bytes != null && count >= 0 && offset >= 0)
            {
                try
                {
                    // Encoding.UTF8 replaces invalid bytes instead of throwing by default, so the
                    // catch below applies only to an encoding that throws on invalid input.
                    value = Encoding.UTF8.GetString(bytes, offset, count);
                    return value != null;
                }
                catch (DecoderFallbackException)
                {
                    // In case the given bytes aren't UTF-8.
                }
            }
        }

        value = null;
        return false;
    }

    #endregion

    #region general

    /// <summary>
    /// Determines if the content of an HTTP content object has been fully loaded into memory.
    /// </summary>
    /// <param name="httpContent">The HTTP content object.</param>
    /// <returns><c>true</c> if the HTTP content has been loaded fully into memory; otherwise, <c>false</c>.</returns>
    public static bool IsBuffered(
        this HttpContent httpContent)
    {
        if (httpContent == null)
        {
            throw new ArgumentNullException(nameof(httpContent));
        }

        // Reads the non-public IsBuffered property by reflection.
        return ReflectedProperty<HttpContent, _IsBuffered, bool>.Get(httpContent);
    }

    #endregion
}
