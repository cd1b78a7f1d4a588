/*
 * Returns a new MediaTypeHeaderValue for a fixed media type on each call, so a caller can change
 * it, for example by setting a charset, without affecting other callers.
 */
using System.Net.Http;
using System.Net.Http.Headers;

namespace VelsaVel.Services {
	public static class HttpContentTypes {

		public static MediaTypeHeaderValue ApplicationXmlMediaType()
		{
			return new MediaTypeHeaderValue(HttpClientUtility.MEDIA_TYPE_APP_XML);
		}

		public static MediaTypeHeaderValue TextXmlMediaType()
		{
			return new MediaTypeHeaderValue(HttpClientUtility.MEDIA_TYPE_TEXT_XML);
		}

		public static MediaTypeHeaderValue ApplicationJsonMediaType()
		{
			return new MediaTypeHeaderValue(HttpClientUtility.MEDIA_TYPE_APP_JSON);
		}

		public static MediaTypeHeaderValue TextJsonMediaType()
		{
			// Written as a literal because HttpClientUtility keeps its text/json constant private.
			return new MediaTypeHeaderValue("text/json");
		}

		public static MediaTypeHeaderValue ApplicationOctetStreamMediaType()
		{
			return new MediaTypeHeaderValue("application/octet-stream");
		}

		public static MediaTypeHeaderValue ApplicationFormUrlEncodedMediaType()
		{
			return new MediaTypeHeaderValue(HttpClientUtility.MEDIA_TYPE_APP_FORM);
		}

		public static MediaTypeHeaderValue ApplicationBsonMediaType()
		{
			return new MediaTypeHeaderValue("application/bson");
		}
	}
}
