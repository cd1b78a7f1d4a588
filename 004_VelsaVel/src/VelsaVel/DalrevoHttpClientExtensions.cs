/*
 * Builds an HttpRequestException for a failed HTTP exchange: it checks its arguments, takes the
 * request body from the StringContent's internal buffer via reflection, reads the response body
 * asynchronously, and attaches method, URI, status and both bodies as Data entries. A failure to
 * read either body becomes text in that entry rather than an exception, so the exception is always
 * built.
 */
using Meldanor.Utility;
using Meldanor.Utility.Reflection;
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace VelsaVel
{
    internal static partial class DalrevoHttpClientExtensions
    {
        public static async Task<HttpRequestException> CreateHttpRequestExceptionAsync(StringContent requestContent,
            HttpResponseMessage response, CancellationToken cancellationToken)
        {
            if (requestContent == null)
                throw new ArgumentNullException(nameof(requestContent));
            if (response == null)
                throw new ArgumentNullException(nameof(response));

            string requestBody;
            // A failure reading the request body is stored as text, so building the diagnostics
            // never hides the original HTTP error.
            try
            {
                requestBody = GetRequestBody(requestContent);
            }
            catch (Exception ex)
            {
                requestBody = "Failed to read Request Body: " + ex.WriteTo();
            }

            string responseBody;
            try
            {
                // ConfigureAwait(false) lets the continuation run without the caller's
                // synchronization context.
                responseBody = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                responseBody = "Failed to read Response Body: " + ex.WriteTo();
            }

            var responseReqMsg = response.RequestMessage;
            var errMsg = $"{responseReqMsg.Method} {responseReqMsg.RequestUri} -> {response.StatusCode:d} \"{response.ReasonPhrase}\"";

            return new HttpRequestException(errMsg)
                .SetData("RequestAction", $"{responseReqMsg.Method} {responseReqMsg.RequestUri}")
                .SetData("ResponseStatus", $"{((int)response.StatusCode).FmtInv()} \"{response.ReasonPhrase}\"")
                .SetData(nameof(requestBody), requestBody)
                .SetData(nameof(responseBody), responseBody);
        }

        private static string GetRequestBody(StringContent sc)
        {
            // Reads the buffer, offset and count stored in ByteArrayContent, then decodes only
            // that slice as UTF-8.
            var content = ReflectedField<ByteArrayContent, _Content, byte[]>.Get(sc);
            var count = ReflectedField<ByteArrayContent, _Count, int>.Get(sc);
            var offset = ReflectedField<ByteArrayContent, _Offset, int>.Get(sc);
            return System.Text.Encoding.UTF8.GetString(content, offset, count);
        }
    }
}
