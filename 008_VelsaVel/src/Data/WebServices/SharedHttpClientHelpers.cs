using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Meldanor.Utility;

namespace VelsaVel.Data.WebServices
{
    /// <summary>Virtually identical to <see cref="ServicePointManager"/>, except that them seem to have become
    /// disconnected with the members introduced for .NET Core/.NET Framework 4.7.2.</summary>
    public static class ServicePointManager2
    {
        /// <summary>Sets the value of <c><see cref="ServicePoint.ConnectionLeaseTimeout"/></c> for the
        /// remote origin specified. 0 = close connection immediately; -1 = connection lease is infinite.</summary>
        public static void SetServicePointConnectionLeaseTimeout(Uri origin, bool force = false, int timeoutMilliseconds = 60 * 1000)
        {
            // The origin is checked before building its key, since the key needs the scheme and
            // host.
            if (origin is null) { throw new ArgumentNullException(nameof(origin)); }

            string originQueryString = MakeQueryString(origin, isProxy: false);
            bool added;
            // The set is shared by all threads, so the add runs under a lock; the timeout itself
            // is then set outside the lock.
            lock (_origins) { added = _origins.Add(originQueryString); }
            // A non-short-circuit OR is used here, so the timeout is applied once per origin
            // unless the caller forces it again.
            if (added | force)
            {
                ServicePointManager.FindServicePoint(origin).ConnectionLeaseTimeout = timeoutMilliseconds;
            }
        }

        /// <summary>Used as the key for adding <see cref="Uri"/> values to <see cref="_origins"/>.</summary>
        private static string MakeQueryString(Uri address, bool isProxy)
        {
            // The "://proxy" suffix keeps a proxy address from colliding with the same host used
            // as a direct origin.
            return address.IsDefaultPort
                ? address.Scheme + "://" + address.DnsSafeHost + (isProxy ? "://proxy" : null)
                : address.Scheme + "://" + address.DnsSafeHost + ":" + address.Port + (isProxy ? "://proxy" : null);
        }

        /// <summary>Keys of this are URIs like <c><see langword="string.Format"/>("{0}://{1}:{2}",
        /// uri.Scheme, uri.DnsSafeHost, uri.Port)</c>.</summary>
        private static readonly System.Collections.Generic.HashSet<string> _origins
            = new System.Collections.Generic.HashSet<string>(StringComparer.OrdinalIgnoreCase);
    }

    public static class HttpClientExtensions
    {
        /// <summary>
        /// This throws during type initialization if the assembly has no version.
        /// </summary>
        private static readonly string _productVersion
            = typeof(HttpClientExtensions).Assembly.GetName().Version!.ToString();
        private static readonly ProductInfoHeaderValue _userAgent
            = new ProductInfoHeaderValue("VelsaVel", _productVersion);

        /// <summary>Adds the standard DALREVO request headers to the request.</summary>
        public static void AddDefaultRequestHeaders(this HttpClient httpClient)
        {
            if (httpClient is null)
                throw new ArgumentNullException(nameof(httpClient));

            // Each call adds one more User-Agent product entry, so calling twice on one client
            // repeats the value.
            httpClient.DefaultRequestHeaders.UserAgent.Add(_userAgent);
        }

        /// <summary>.NET Framework 4.8.1 added a cancellation argument to this, but .NET Core 3.1 does not.</summary>
        public static Task<string> ReadAsStringAsync(this HttpContent httpContent, CancellationToken cancellationToken)
        {
            if (httpContent is null)
                throw new ArgumentNullException(nameof(httpContent));

            // The token is accepted only so that call sites match newer signatures; it is never
            // passed on, so the read cannot be cancelled.
            return httpContent.ReadAsStringAsync();
        }

        /// <summary>.NET Framework 4.8.1 added a cancellation argument to this, but .NET Core 3.1 does not.</summary>
        public static Task<Stream> ReadAsStreamAsync(this HttpContent httpContent, CancellationToken cancellationToken)
        {
            if (httpContent is null)
                throw new ArgumentNullException(nameof(httpContent));

            return httpContent.ReadAsStreamAsync();
        }

        /// <summary>.NET Framework 5 added a cancellation argument to this, but .NET Core 3.1 and .NET Framework 4.8.1 do
        /// not.</summary>
        public static Task<string?> ReadLineAsync(this TextReader reader, CancellationToken cancellationToken)
        {
            if (reader is null)
                throw new ArgumentNullException(nameof(reader));

            return reader.ReadLineAsync();
        }

        /// <summary>Create a new <see cref="UserReadableException"/> object for rethrowing to calling methods.
        /// The exception <see cref="Exception.Message"/> property is set to a custom message but all other
        /// information is sources from the request and response.</summary>
        public static UserReadableException CreateUnexpectedResponseHttpStatusAndTypeException(HttpRequestMessage request, HttpResponseMessage response, string? responseBody, Exception? innerException = null, string? messageExtra = null)
        {
            if (request is null) throw new ArgumentNullException(nameof(request));
            if (response is null) throw new ArgumentNullException(nameof(response));

            // A missing content type shows as "(null)" in the message rather than as an empty
            // string.
            string? responseMediaType = response.Content?.Headers?.ContentType?.MediaType ?? "(null)";
            // The message prefixes the optional extra text with ". ", names the status and content
            // type actually received, and appends the inner exception's message when there is one.
            string message = $"{(messageExtra == null ? "" : messageExtra)}{(messageExtra == null ? "" : ". ")}Encountered HTTP {response.StatusCode:d} {response.ReasonPhrase} response with Content-Type: {responseMediaType} but expected HTTP 200 OK response with \"application/json\" or \"application/xml\" content. {(innerException == null ? "" : "InnerException: " + innerException.Message + ". ")}See Exception.Data for details.";
            return HttpClientExtensions.CreateUnexpectedResponseException(message, request, response, requestBody: null, responseBody, innerException);
        }

        /// <summary>Create a new <see cref="UserReadableException"/> object for rethrowing to calling methods.
        /// The exception <see cref="Exception.Message"/> property is set to a custom message but all other
        /// information is sources from the response.</summary>
        public static UserReadableException CreateUnexpectedResponseException(string message, HttpResponseMessage response, Exception? innerException = null)
        {
            if (response is null)
                throw new ArgumentNullException(nameof(response));
            // The request is taken from the response, so this overload fails fast when the
            // response was built without one.
            if (response.RequestMessage is not { } request)
                throw new ArgumentException("The HttpResponseMessage.RequestMessage property must be set correctly.", nameof(response));

            string? requestBody = request.Content.TryGetStringContent(out string requestBody0) ? requestBody0 : null;
            string? responseBody = response.Content.TryGetStringContent(out string responseBody0) ? responseBody0 : null;
            return CreateUnexpectedResponseException(message, request, response, requestBody, responseBody, innerException);
        }

        public static UserReadableException CreateUnexpectedResponseException(string message, HttpRequestMessage request, HttpResponseMessage response, string? requestBody, string? responseBody, Exception? innerException = null)
        {
            if (request is null)
                throw new ArgumentNullException(nameof(request));
            if (response is null)
                throw new ArgumentNullException(nameof(response));

            string requestHeaders = StringJoiner.JoinPresent("\r\n", request.Headers.ToString(), request.Content?.Headers.ToString());
            string responseHeaders = StringJoiner.JoinPresent("\r\n", response.Headers.ToString(), response.Content?.Headers.ToString());
            // A body is recovered only from byte-array-based content; streamed content is left
            // null, because reading it could consume it.
            if (requestBody == null && request.Content is ByteArrayContent)
            {
                requestBody = request.Content.TryGetStringContent(out string requestBody0) ? requestBody0 : null;
            }
            if (responseBody == null && response.Content is ByteArrayContent)
            {
                responseBody = response.Content.TryGetStringContent(out string responseBody0) ? responseBody0 : null;
            }

            // Full headers and bodies go into Exception.Data, and the message stays short for
            // users.
            return new UserReadableException(message, innerException)
            {
                Data =
                {
                    { "Request.Method", request.Method.ToString() },
                    { "Request.Uri", request.RequestUri?.OriginalString },
                    { "Request.Headers", requestHeaders },
                    { "Request.Body", requestBody },
                    { "Response.Uri", response.RequestMessage?.RequestUri?.OriginalString },
                    { "Response.Status", $"HTTP/{response.Version} {response.StatusCode:D} {response.ReasonPhrase}" },
                    { "Response.Headers", responseHeaders },
                    { "Response.Body", responseBody },
                },
            };
        }

        /// <summary>Returns <c>true</c> if the specified <see cref="HttpResponseMessage.Content">content's
        /// </see> content type is (or looks like) a format that can be displayed in a human-readable form.
        /// Returns <c>false</c> if the content type appears to be binary or otherwise incompatible with
        /// text decoding.</summary>
        /// <remarks>Examples:
        /// "application/xml" = <c>true</c>
        /// "application/octet-stream" = <c>false</c>
        /// "application/x-www-form-urlencoded" = <c>true</c>
        /// "text/html" = <c>true</c>
        /// "multipart/form-data; boundary=something" = <c>true</c>
        /// "application/vnd.google-apps.drive-sdk.1111111111111" = <c>true</c>
        /// "image/jpg" = <c>false</c>
        /// "image/gif" = <c>false</c>
        /// </remarks>
        public static bool IsTextFriendlyResponse(this HttpResponseMessage response)
        {
            if (response == null) throw new ArgumentNullException(nameof(response));

            // A response with no Content-Type is treated as binary.
            string? mediaType = response.Content.Headers.ContentType?.MediaType;
            if (mediaType == null) return false;

            // "application/octet-stream" contains "stream", but it is not a text format.
            if (mediaType.ContainsIns("octet")) return false;

            // "application/x-www-form-urlencoded" is a common format handled by ASCII decoding. Hard-code it first.
            if ("application/x-www-form-urlencoded".EqualsIns(mediaType)) return true;

            // "text/html; charset=utf-8" already specifies utf-8, and "text/html" looks like ASCII decoding might still be better.
            if (mediaType.StartsWithOrd("text/")) return true;

            // For "multipart/form-data", the ASCII encoding looks like the best choice.
            // https://stackoverflow.com/questions/9517139/is-ascii-an-efficient-choice-for-multipart-form-data-boundary/9517892#9517892
            if (mediaType.StartsWithOrd("multipart/")) return true;

            // "application/json" is probably utf-8, while "application/xml" and "application/foo+xml" have a bit more nuance
            // on encoding options. Hmm...
            return mediaType.StartsWithOrd("application/") && (
                mediaType.ContainsIns("xml")
                || mediaType.ContainsIns("json")
                || mediaType.ContainsIns("html")
                );
        }

        public static bool IsJsonResponse(this HttpResponseMessage response)
        {
            if (response == null) throw new ArgumentNullException(nameof(response));

            string? type = response.Content.Headers.ContentType?.MediaType;
            // The media type is matched whole or with a ";" parameter suffix, so
            // "application/json-seq" is not treated as JSON.
            return type != null && (type.EqualsOrdinalCI("application/json") || type.StartsWith("application/json;", StringComparison.OrdinalIgnoreCase));
        }

        public static bool IsXmlResponse(this HttpResponseMessage response)
        {
            if (response == null) throw new ArgumentNullException(nameof(response));

            string? type = response.Content.Headers.ContentType?.MediaType;
            return type != null && (type.EqualsOrdinalCI("application/xml") || type.StartsWith("application/xml;", StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Returns <c>true</c> if the HTTP status code is in the range 200 through 299.</summary>
        public static bool Is2xxResponse(this HttpStatusCode status)
        {
            int code = status.ToInt32();
            // The lower bound is inclusive and the upper bound exclusive: 200 and 299 pass, 300
            // does not.
            return 200 <= code && code < 300;
        }
    }
}
