/*
 * Attaches diagnostic key/value entries to Exception.Data, either one value at a time or as a
 * bundle describing an HTTP request and response. The HTTP helpers write fixed dotted keys such as
 * Request.Url and Response.Status. The response helper chains into the request helper through the
 * response's RequestMessage, so one call can record both sides. Both HTTP helpers return the same
 * exception instance, so they can be used inline where the exception is built or thrown.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Net.Http;
using System.Runtime.Serialization;
using VelsaVel.Data.WebServices;
using Meldanor.Utility;

namespace VelsaVel
{
	public static class ExceptionExtensions
	{
		public static bool AddData(this Exception ex, string name, string value)
		{
			if(ex == null) {
				// NOOP
				return false;
			}
			if(ex.Data == null) {
				// NOOP
				return false;
			}
			// A null name is stored under the empty key, but suffixed keys are still built from
			// name, so a null name continues as _1, _2 and so on.
			var key = name ?? String.Empty;

			// Finds a free key by appending _1 up to _49: if Id and Id_1 already exist, the loop
			// tries Id_1 and then settles on Id_2.
			for(int i = 1; ex.Data.Contains(key) && i < 50; i++) {
				key = name + "_" + (i).ToString(CultureInfo.InvariantCulture);
			}
			ex.Data.Add(key, value);
			return false;
		}

		public static void SafeAddData<TValue>(this Exception ex, string key, [AllowNull] TValue value)
			where TValue : ISerializable
		{
			if(ex == null) {
				throw new ArgumentNullException(nameof(ex));
			}
			// A read-only Data dictionary makes the call a silent no-op rather than an exception.
			if(ex.Data.IsReadOnly) {
				return;
			}
			ex.Data.Add(key, value);
		}


		public static void SafeAddData<TKey, TValue>(this Exception ex, TKey key, [AllowNull] TValue value)
			where TKey : ISerializable
			where TValue : ISerializable
		{
			if(ex == null) {
				throw new ArgumentNullException(nameof(ex));
			}
			if(ex.Data.IsReadOnly) {
				return;
			}
			ex.Data.Add(key, value);
			return;
		}

		public static void SafeAddEnumData<TKey, TEnumValue>(this Exception ex, TKey key, [AllowNull] TEnumValue value)
			where TKey : ISerializable
			where TEnumValue : struct, Enum
		{
			if(ex == null) {
				throw new ArgumentNullException(nameof(ex));
			}
			if(ex.Data.IsReadOnly) {
				return;
			}
			ex.Data.Add(key, value);
		}

		/// <summary>
		/// DO NOT USE
		/// </summary>
		[Obsolete("This method is unsafe. Do not use.", true)]
		private static void UnsafeAddData(this Exception ex, object key, object serializableValue)
		{
			if(ex == null) {
				throw new ArgumentNullException(nameof(ex));
			}
			if(ex.Data.IsReadOnly) { return; }

			if(serializableValue == null) {
				ex.Data.Add(key, serializableValue);
			}
			else if(serializableValue.GetType().IsSerializable) {
				ex.Data.Add(key, serializableValue);
			}
			else {
				string fullName = serializableValue.GetType().FullName ?? "(Type.FullName returned null)";
				ex.Data.Add(key, $"(Nonserializable `{fullName}`)");
			}
		}
		public static TException AddHttpRequestData<TException>(this TException ex, HttpRequestMessage request, bool addRequestBody = true)
			where TException : Exception
		{
			if(ex == null) { throw new ArgumentNullException(nameof(ex)); }
			// A missing request is recorded as a single Request entry instead of the per-field
			// keys below.
			if(request == null) {
				ex.Data.Add("Request", "(Unavailable)");
				return ex;
			}
			string? reqUrl = request.RequestUri?.ToString() ?? "(Unavailable)";
			string? reqHeaders = StringJoiner.JoinPresent("\r\n",
				request.Headers.ToString(),
				request.Content?.Headers.ToString()
			);
			ex.Data.Add("Request.Method", request.Method.Method);
			ex.Data.Add("Request.Url", reqUrl);
			ex.Data.Add("Request.Summary", request.Method?.ToString() + " " + request.RequestUri?.PathAndQuery);
			ex.Data.Add("Request.Headers", reqHeaders);
			// The body is captured only for ByteArrayContent, which includes StringContent, and
			// only when TryGetStringContent succeeds.
			if(addRequestBody && request.Content is ByteArrayContent bac) {
				if(bac.TryGetStringContent(out string? content)) {
					ex.Data.Add("Request.Body", content);
				}
			}
			return ex;
		}
		public static TException AddHttpResponseData<TException>(this TException ex, HttpResponseMessage response, string? responseBody, bool addRequest = true, bool addRequestBody = true)
			where TException : Exception
		{
			if(ex == null) { throw new ArgumentNullException(nameof(ex)); }
			if(response == null) {
				ex.Data.Add("Response", "(Unavailable)");
				return ex;
			}
			string? resHeaders = StringJoiner.JoinPresent("\r\n",
				response.Headers.ToString(),
				response.Content?.Headers.ToString()
			);
			ex.Data.Add("Response.Status", response.StatusCode);
			ex.Data.Add("Response.ReasonPhrase", response.ReasonPhrase);
			ex.Data.Add("Response.Headers", resHeaders);
			// The D specifier prints the status code as a number, so version 1.1 with NotFound
			// gives HTTP/1.1 404 "Not Found".
			ex.Data.Add("Response.Summary", "HTTP/{0} {1:D} \"{2}\"".FmtInv(response.Version, response.StatusCode, response.ReasonPhrase));
			if(responseBody != null) {
				ex.Data.Add("Response.Body", responseBody);
			}
			// When RequestMessage is null, the request helper adds its Request placeholder
			// instead.
			if(addRequest) {
				AddHttpRequestData<TException>(ex, response.RequestMessage, addRequestBody);
			}
			return ex;
		}
	}
}
