/*
 * Classifies parsed ShopMonkey HTTP responses by pairing the status code with fields of the JSON
 * root object. Each nested static class describes one known response shape; IsMatch returns only a
 * bool, while the Try methods also hand back the data payload, list metadata or a deserializer.
 * Every method that takes a root throws ArgumentNullException when it is null, then tests its
 * conditions in short-circuit order, so later property reads happen only after earlier TryGet
 * calls succeeded. The classes share no state.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using VelsaVel.Data.WebServices.ShopMonkey.Dtos;
using Sfcd.Utility;
using OneOf;
using static VelsaVel.Data.JsonExtensions;
using static Sfcd.Utility.StringExtensions;

#nullable enable

namespace VelsaVel.Data.WebServices.ShopMonkey;

/// <summary>Provides static methods to check whether a response from ShopMonkey is a known combination of
/// conditions and/or static classes that describe known responses from ShopMonkey.</summary>
public static class KnownShopMonkeyResponses
{
    /// <summary>
    /// Success shape: 200 OK with a true success flag and a data property; the three methods differ
    /// in what they return about data.
    /// </summary>
    public static class Success
    {
        public static bool IsMatch(HttpStatusCode responseStatus, JObject root,
            JTokenType expectedDataPropertyType)
        {
            if (root is null) throw new ArgumentNullException(nameof(root));
            // The && chain reads success.Value only after TryGetBooleanProperty returned true; the
            // data token's type must equal the caller's expectation, so asking for
            // JTokenType.Array on a body whose data is an object returns false.
            return
                responseStatus == HttpStatusCode.OK
                && root.TryGetBooleanProperty("success", out bool? success)
                && success.Value
                && root.TryGetPropertyValueAsJToken("data", out JToken? dataPropertyValueToken)
                && dataPropertyValueToken.Type == expectedDataPropertyType;
        }

        public static bool TryMatch(HttpStatusCode responseStatus, JObject root,
            [NotNullWhen(true)] out OneOf<JValue, JObject, JArray> dataPropertyValue)
        {
            if (root is null) throw new ArgumentNullException(nameof(root));
            // Unlike IsMatch, no type check is made on data here; its kind is carried by the OneOf
            // result instead.
            if (responseStatus == HttpStatusCode.OK
                && root.TryGetBooleanProperty("success", out bool? success)
                && success.Value)
            {
                return root.TryGetPropertyValue("data", out dataPropertyValue);
            }
            // Every failed condition resets the out value to default, so it is always assigned.
            dataPropertyValue = default;
            return false;
        }

        /// <summary>If true, and <paramref name="deserializer"/> is not null, you may safely derefence and assume that
        /// <paramref name="deserializer"/> will not be null.</summary>
        /// <inheritdoc cref="JsonExtensions.TryGetBooleanProperty(JObject, string, out bool?)"/>
        public static bool TryMatchToDeserialize<TData>(
            HttpStatusCode responseStatus, JObject root,
            [NotNullWhen(true)] out Deserializer<JToken, TData>? deserializer)
            where TData : class
        {
            if (root is null) throw new ArgumentNullException(nameof(root));
            if (responseStatus == HttpStatusCode.OK
                && root.TryGetBooleanProperty("success", out bool? success)
                && success.Value
                && root.TryGetPropertyValueAsJToken("data", out JToken? dataPropertyValueToken))
            {
                // The deserializer is built around the data token; this method does not itself
                // convert anything to TData.
                deserializer = new(dataPropertyValueToken);
                return true;
            }
            deserializer = null;
            return false;
        }
    }

    public static class ListSuccess
    {
        public static bool IsMatch(HttpStatusCode responseStatus, JObject root)
        {
            if (root is null) throw new ArgumentNullException(nameof(root));
            return
                responseStatus == HttpStatusCode.OK
                && root.TryGetBooleanProperty("success", out bool? success)
                && success.Value
                && root.TryGetJObjectProperty("meta", out JObject? metaProperty)
                    && metaProperty.Property("hasMore", StringComparison.Ordinal)?.Type == JTokenType.Boolean
                    && metaProperty.Property("hasMore", StringComparison.Ordinal)?.Type == JTokenType.Integer
                && root.TryGetPropertyValueAsJToken("data", out JToken? dataPropertyValueToken)
                && dataPropertyValueToken.Type == JTokenType.Array;
        }

        /// <summary>If true, and <paramref name="deserializer"/> is not null, you may safely derefence and
        /// assume that <paramref name="deserializer"/> will not be null.</summary>
         public static bool TryMatchToDeserialize<TData>(
            HttpStatusCode responseStatus, JObject root,
            [NotNullWhen(true)] out SMListMeta? listMeta, 
            [NotNullWhen(true)] out Deserializer<JArray, System.Collections.Generic.List<TData>>? deserializer)
            where TData : class
        {
            if (root is null) throw new ArgumentNullException(nameof(root));

            // meta must be a JObject before data is looked at; its contents are validated below by
            // converting it to SMListMeta.
            if (responseStatus == HttpStatusCode.OK
                && root.TryGetBooleanProperty("success", out bool? success)
                && success.Value
                && root.TryGetJObjectProperty("meta", out JObject? metaProperty))
            {
                try
                {
                    // A null result is turned into a JsonException so it takes the same catch path
                    // as malformed meta; only JsonException and ArgumentException are caught, any
                    // other exception propagates.
                    listMeta = metaProperty.ToObject<SMListMeta>()
                        ?? throw new JsonException("'meta' deserialized to null.");
                }
                catch (Exception ex) when (ex is JsonException or ArgumentException)
                {
                    // Both outs are cleared so a false result never comes with partial meta.
                    deserializer = null;
                    listMeta = null;
                    return false;
                }
                // data must be a JArray; e.g. status 200, success true, valid meta but data as an
                // object falls through to the final false, and the listMeta already parsed is
                // discarded.
                if (root.TryGetJArrayProperty("data", out JArray? dataProperty))
                {
                    deserializer = new(dataProperty);
                    return true;
                }
            }
            deserializer = null;
            listMeta = null;
            return false;
        }
    }

    public static class AccessTokenExpired
    {
        /// <summary>
        /// Compared with EqualsOrd against the message field; this shape has no code value.
        /// </summary>
        public static readonly string Message = "Authorization token expired";

        /// <summary>
        /// IsMatch compares against the literal Unauthorized status, not this constant, so changing
        /// HttpStatus alone does not change matching.
        /// </summary>
        public const HttpStatusCode HttpStatus = HttpStatusCode.Unauthorized;

        public static bool IsMatch(HttpStatusCode responseStatus, JObject root)
        {
            if (root is null) throw new ArgumentNullException(nameof(root));
            // Requires 401, a success flag present and false, and a message equal to Message; a
            // body without a success flag does not match.
            return
                responseStatus == HttpStatusCode.Unauthorized
                && root.TryGetBooleanProperty("success", out bool? success)
                && !success.Value
                && root.TryGetStringProperty("message", out string? message)
                && Message.EqualsOrd(message);
        }
    }

    public static class AuthBadLoginOrResourceUnauthorized
    {
        public static readonly string Code = "API-472811";
        public static readonly string Message = "Unauthorized: Access denied to this resource";

        public const HttpStatusCode HttpStatus = HttpStatusCode.Unauthorized;

        public static bool IsMatch(HttpStatusCode responseStatus, JObject root)
        {
            if (root is null) throw new ArgumentNullException(nameof(root));
            // && binds tighter than ||, so after the status and success checks either the message
            // or the code suffices; e.g. a 401 body with a different message but a code equal to
            // Code still matches.
            return
                responseStatus == HttpStatusCode.Unauthorized
                && root.TryGetBooleanProperty("success", out bool? success)
                && !success.Value
                && (root.TryGetStringProperty("message", out string? message) && Message.EqualsOrd(message)
                    || root.TryGetStringProperty("code", out string? code) && Code.EqualsOrd(code));
        }
    }

    public static class ResourceNotFound
    {
        public static readonly string Code = "API-b72ce5";
        public static readonly string Message = "Resource not found";

        public const HttpStatusCode HttpStatus = HttpStatusCode.NotFound;

        public static bool IsMatch(HttpStatusCode responseStatus, JObject root)
        {
            if (root is null) throw new ArgumentNullException(nameof(root));
            return
                responseStatus == HttpStatusCode.NotFound
                && root.TryGetBooleanProperty("success", out bool? success)
                && !success.Value
                && (root.TryGetStringProperty("message", out string? message) && Message.EqualsOrd(message)
                    || root.TryGetStringProperty("code", out string? code) && Code.EqualsOrd(code));
        }
    }

    /// <summary>
    /// Matched by statusCode, error and message fields; unlike the shapes above, no success flag is
    /// checked.
    /// </summary>
    public static class RouteNotFound
    {
        public static readonly string Error = "Not Found";

        public const HttpStatusCode HttpStatus = HttpStatusCode.NotFound;

        public static bool TryGetRoute(
            [NotNullWhen(true)] string? message,
            [NotNullWhen(true)] out string? route)
        {
            // When IsSet fails for message, returns false with route null.
            if (!message.IsSet())
            {
                route = null;
                return false;
            }
            if (message.StartsWithOrd("Route ") && message.EndsWithOrd(" not found"))
            {
                // Strips both fixed parts; e.g. 'Route /orders/7 not found' yields '/orders/7'.
                route = message.TrimPrefix("Route ", StringComparison.Ordinal).TrimSuffix(" not found", StringComparison.Ordinal);
                return true;
            }
            route = null;
            return false;
        }

        public static bool IsMatch(HttpStatusCode responseStatus, JObject root)
        {
            if (root is null) throw new ArgumentNullException(nameof(root));
            // statusCode must read as Int64 and equal 404 besides the HTTP status; the message
            // test repeats TryGetRoute's prefix and suffix check, so a matched body's message can
            // be passed to TryGetRoute to extract the route.
            return
                responseStatus == HttpStatusCode.NotFound
                && root.TryGetInt64Property("statusCode", out long? statusCode)
                && statusCode.Value == 404
                && root.TryGetStringProperty("error", out string? error)
                && Error.EqualsOrd(error)
                && root.TryGetStringProperty("message", out string? message)
                && message.StartsWithOrd("Route ") && message.EndsWithOrd(" not found");
        }
    }
}
