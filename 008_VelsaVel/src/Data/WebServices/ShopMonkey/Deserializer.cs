using System;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace VelsaVel.Data.WebServices.ShopMonkey
{
    /// <summary>
    /// A readonly struct with no constructor, so JsonToken is always null here. Calling it on a
    /// default instance leads to the failure path or a NullReferenceException.
    /// </summary>
    public readonly struct Deserializer<TJson, TData> where TJson : JToken where TData : class
    {
        public TJson JsonToken { get; }

        public bool TryDeserializeNonNullObject([NotNullWhen(true)] out TData? data, [NotNullWhen(false)] out Exception? ex)
        {
            try
            {
                // A JSON null token produces null, which is turned into a JsonException so that
                // success always means non-null data.
                TData? @try = JsonToken.ToObject<TData>();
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
