using System;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;
using System.Net.Http.Headers;

using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

using Meldanor.Utility;

namespace VelsaVel.Services {
	/// <summary>
	/// Various extensions to <see cref="HttpClient"/>,
	/// to reduce boiler-plate programming,
	/// extensions to reduce exception generation
	/// and other bits of common logic.
	/// </summary>
	public static class HttpClientUtility {

		/// <summary>
		/// Used as a case-insensitive prefix, so any text subtype counts as text.
		/// </summary>
		internal const string MEDIA_TYPE_TEXT_PREFIX	= "text/";					// ex: text/plain
		internal const string MEDIA_TYPE_TEXT_PLAIN		= "text/plain";
		internal const string MEDIA_TYPE_TEXT_HTML		= "text/html";
		internal const string MEDIA_TYPE_TEXT_XML			= "text/xml";
		/// <summary>
		/// Not consulted by IsText or IsJson, so a text/json body is still text only through the
		/// text/ prefix.
		/// </summary>
		private  const string MEDIA_TYPE_TEXT_JSON		= "text/json";				// Not sure if/where this is defined; and is it valid in HTTP or only in <input>?
		internal const string MEDIA_TYPE_APP_JSON			= "application/json";
		internal const string MEDIA_TYPE_APP_XML			= "application/xml";
		internal const string MEDIA_TYPE_APP_FORM			= "application/x-www-form-urlencoded";

		/// <summary>
		/// Application code is supposed to prefer usinging this static instance over
		/// <see cref="CreateCamelCaseJsonSerializer"/> or <see cref="CreateDefaultJsonSerializer"/>,
		/// so that the <c>JsonSerializer</c> instance has the probable-intended
		/// MS .NET configuration for serialization/deserialization (i.e., camel casing), when
		/// possible.
		/// </summary>
		public static JsonSerializer CamelCaseJsonSerializer {get;} = CreateCamelCaseJsonSerializer();

		/// <summary>
		/// Application code is supposed to prefer usinging this static instance over
		/// <see cref="CreateDefaultJsonSerializer"/>, so that the <c>JsonSerializer</c> instance has
		/// the standard &#91;Microsoft&#93; .NET configuration for serialization/deserialization.
		/// </summary>
		public static JsonSerializer DefaultJsonSerializer {get;} = CreateDefaultJsonSerializer();

		private static JsonSerializer CreateCamelCaseJsonSerializer()
		{
			// Camel case names, e.g. RepairOrders becomes repairOrders; indented output makes
			// bodies larger but readable in logs.
			var serializer = new JsonSerializer() {
				DateFormatHandling = DateFormatHandling.IsoDateFormat,
				Formatting = Formatting.Indented,
				ContractResolver = new CamelCasePropertyNamesContractResolver(),
			};
			return serializer;
		}

		private static JsonSerializer CreateDefaultJsonSerializer()
		{
			var serializer = new JsonSerializer() {
				DateFormatHandling = DateFormatHandling.IsoDateFormat,
				Formatting = Formatting.Indented,
				ContractResolver = new DefaultContractResolver(),
			};
			return serializer;
		}

		/// <summary>
		/// <para>Determines whether or not the media type expressed in
		/// <paramref name="header"/> is a &quot;text&quot;.</para>
		/// </summary>
		/// <returns>
		/// <para>Returns <see langword="true"/> if the <paramref name="header"/> is not null and its
		/// media type is text as determined by <see cref="IsText(string)"/>&#59; otherwise
		/// <see langword="false"/>.</para>
		/// </returns>
		public static bool IsText(
				[NotNullWhen(true)]
				this MediaTypeHeaderValue header
			)
		{
			if (header == null)
				return false;

			return IsText(header.MediaType);
		}

		/// <summary>
		/// <para>Determines whether or not the media type expressed in
		/// <paramref name="header"/> is JSON.</para>
		/// </summary>
		/// <returns>
		/// <para>Returns <see langword="true"/> if the <paramref name="header"/>'s media type is
		/// <c>application/json</c> (case-insensitive, with or without parameters)&#59; otherwise
		/// <see langword="false"/>.</para>
		/// </returns>
		public static bool IsJson(
				[NotNullWhen(true)]
				this MediaTypeHeaderValue header
			)
		{
			if (header == null) return false;

			var mediaType = header.MediaType;
			if (string.IsNullOrWhiteSpace(mediaType)) return false;

			// Matches application/json with or without parameters but not a longer subtype such as
			// application/jsonp.
			if (EqualsOrStartsWithSemicolon(mediaType, MEDIA_TYPE_APP_JSON)) return true;

			return false;
		}

		/// <summary>
		/// <para>Determines whether or not the specified value is a valid media type, with or
		/// without parameters, for text.</para>
		/// </summary>
		/// <returns>
		/// <para>Returns <see langword="true"/> if the parameter is set and starts with "<c>text/</c>"
		/// (case-insensitive), or is <c>application/json</c>, <c>application/xml</c> or
		/// <c>application/x-www-form-urlencoded</c> (with or without parameters)&#59; otherwise
		/// <see langword="false"/>.</para>
		/// </returns>
		public static bool IsText(
				[NotNullWhen(true)]
				string contentTypePossiblyWithParameters
			)
		{
			// A null or unset value is never text, which lets callers pass a missing header value.
			if (!contentTypePossiblyWithParameters.IsSet())
				return false;

			if (contentTypePossiblyWithParameters.StartsWithIns(MEDIA_TYPE_TEXT_PREFIX))
				return true;

			if (EqualsOrStartsWithSemicolon(contentTypePossiblyWithParameters, MEDIA_TYPE_APP_JSON))
				return true;

			if (EqualsOrStartsWithSemicolon(contentTypePossiblyWithParameters, MEDIA_TYPE_APP_XML))
				return true;

			//
			// Some servers return `Content-Type: application/x-www-form-urlencoded; charset=utf-8`
			// for erroring requests.
			//
			if (EqualsOrStartsWithSemicolon(contentTypePossiblyWithParameters, MEDIA_TYPE_APP_FORM))
				return true;

			return false;
		}

		/// <summary>
		/// Case-insensitive prefix match that also requires the prefix to end the value or be
		/// followed directly by a semicolon, e.g. "application/json; charset=utf-8" matches but
		/// "application/json-seq" does not.
		/// </summary>
		private static bool EqualsOrStartsWithSemicolon(this string value, string prefix)
		{
			if (value.StartsWithIns(prefix)) {
				if (value.Length == prefix.Length) return true;
				if (value[prefix.Length] == ';') return true;
				}

			return false;
		}

	} // end class HttpClientUtility

} // end namespace
