/*
 * Wraps a Json.NET token and converts it to a reference type without throwing on bad input:
 * TryDeserializeNonNullObject returns true with the object, or false with the caught exception.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace VelsaVel.Data.WebServices.ShopMonkey
{
    /// <summary>
    /// Deserializes the JSON token it was made with; a default instance has no token, and calling it
    /// then leads to a NullReferenceException.
    /// </summary>
    public readonly struct Deserializer<TJson, TData> where TJson : JToken where TData : class
    {
        public Deserializer(TJson jsonToken)
        {
            JsonToken = jsonToken;
        }

        public TJson JsonToken { get; }

        public bool TryDeserializeNonNullObject([NotNullWhen(true)] out TData? data, [NotNullWhen(false)] out Exception? ex)
        {
            try
            {
                TData? @try = JsonToken.ToObject<TData>();
                // A null result is turned into a JsonException so it leaves through the same catch
                // as malformed JSON; exceptions other than JsonException and ArgumentException are
                // not caught and reach the caller.
                if (@try == null)
                {
                    throw new JsonException("JSON was deserialized to null.");
                }

                data = @try;
                ex = null;
                return true;
            }
            catch (JsonException ex2)
            {
                data = null;
                ex = ex2;
                return false;
            }
            catch (ArgumentException ex3)
            {
                data = null;
                ex = ex3;
                return false;
            }
        }
    }
}
