/*
 * Maps an error body carrying error, message and statusCode onto typed properties through
 * Json.NET, and keeps any further keys in ExtensionData.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace VelsaVel.Data.WebServices.ShopMonkey
{
    public class OtherErrorResponse
    {
        [JsonConstructor]
        public OtherErrorResponse([JsonProperty("error")] string error, [JsonProperty("message")] string message, [JsonProperty("statusCode")] int statusCode)
        {
            Error = error;
            Message = message;
            // A missing statusCode key leaves StatusCode at 0, since the parameter is a plain int.
            StatusCode = statusCode;
        }

        [JsonProperty("error")]
        public string Error { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }

        [JsonProperty("statusCode")]
        public int StatusCode { get; set; }

        [JsonExtensionData]
        public IDictionary<string, JToken>? ExtensionData { get; set; }
    }
}
