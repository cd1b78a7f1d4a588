/*
 * Writes an HTTP request or response as a single log event on a reporting service. The first line
 * carries an arrow for the direction, the method and URI, and for responses the status and the
 * elapsed time. The shared Append helper then adds headers and body as further lines when they are
 * present.
 */
using System;
using System.Net.Http;
using System.Text;

using VelsaVel.Data.WebServices;

namespace VelsaVel.Services.Reporting;

/// <summary>Writes HTTP traffic to a reporting service (the web-service clients' traffic log).</summary>
public static class HttpReportingExtensions
{
    public static void LogOutgoingHttpRequest(this IReportingService reporting, HttpRequestMessage request, bool includeHeaders, bool includeBody)
    {
        if (reporting == null) throw new ArgumentNullException(nameof(reporting));
        if (request == null) throw new ArgumentNullException(nameof(request));

        var sb = new StringBuilder("--> ").Append(request.Method).Append(' ').Append(request.RequestUri);
        // Request headers and content headers form one block. The body is logged only when asked
        // for, when content exists, and when TryGetStringContent yields its text.
        Append(sb, includeHeaders ? request.Headers + request.Content?.Headers.ToString() : null,
            includeBody && request.Content != null && request.Content.TryGetStringContent(out string? body) ? body : null);
        reporting.LogEvent(sb.ToString());
    }

    public static void LogIncomingHttpResponse(this IReportingService reporting, HttpResponseMessage response, TimeSpan? elapsed, bool includeHeaders, string? body)
    {
        if (reporting == null) throw new ArgumentNullException(nameof(reporting));
        if (response == null) throw new ArgumentNullException(nameof(response));

        var sb = new StringBuilder("<-- ").Append((int)response.StatusCode).Append(' ').Append(response.ReasonPhrase)
            .Append(' ').Append(response.RequestMessage?.Method).Append(' ').Append(response.RequestMessage?.RequestUri);
        // The time is rounded to whole milliseconds with group separators, so 1234.6 ms gives "
        // (1,235ms)".
        if (elapsed.HasValue) sb.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, " ({0:N0}ms)", elapsed.Value.TotalMilliseconds);
        Append(sb, includeHeaders ? response.Headers + response.Content?.Headers.ToString() : null, body);
        reporting.LogEvent(sb.ToString());
    }

    private static void Append(StringBuilder sb, string? headers, string? body)
    {
        // Headers that are only whitespace are skipped, and trailing line breaks are trimmed. A
        // non-empty body follows after a blank line.
        if (!string.IsNullOrWhiteSpace(headers)) sb.AppendLine().Append(headers!.TrimEnd());
        if (!string.IsNullOrEmpty(body)) sb.AppendLine().AppendLine().Append(body);
    }
}
