/*
 * Maps an error response body onto typed properties through Json.NET, and refuses bodies whose
 * success flag is true.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace VelsaVel.Data.WebServices.ShopMonkey
{
    /// <summary>
    /// Shopmonkey has the following response errors:
    /// 429 Too Many Requests - {"success":false,"code":"too_many_requests","documentation_url":"https://developers.shopmonkey.io/guides/api-rate-limiting.md","message":"API rate limit: 2 requests/second."}
    /// 401 (Unauthorized):    {"error":"invalid token","message":"JWT audience invalid. expected: none","statusCode":401}
    /// </summary>
    public class KnownErrorResponse
    {
        [JsonConstructor]
        public KnownErrorResponse([JsonProperty("success")] bool success, [JsonProperty("code")] string errorCode, [JsonProperty("documentation_url")] string documentationUrl, [JsonProperty("message")] string? message)
        {
            Success = success;
            ErrorCode = errorCode;
            Message = message;
            DocumentationUrl = documentationUrl;
            // The check runs after all assignments. A body with no success key gets false by
            // default and passes, and keys with no matching parameter, such as error or
            // statusCode, are collected in ExtensionData. The public setters can still set Success
            // to true later without this check.
            if (success)
                throw new System.ArgumentOutOfRangeException(nameof(success), success, $"`{nameof(success)}` value must be false.");
        }

        [JsonProperty("success")]
        public bool Success { get; set; }

        [JsonProperty("code")]
        public string ErrorCode { get; set; }

        [JsonProperty("documentation_url")]
        public string DocumentationUrl { get; set; }

        [JsonProperty("message")]
        public string? Message { get; set; }

        [JsonExtensionData]
        public IDictionary<string, JToken>? ExtensionData { get; set; }
    }
}
