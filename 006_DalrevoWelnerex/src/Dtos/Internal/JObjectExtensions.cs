/*
 * Reads an integer JSON property from a JObject and reports failure instead of throwing when the
 * property is missing or has another type.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

using Newtonsoft.Json.Linq;

namespace Dalrevo.Welnerex.Dtos.Internal
{
    public static class JObjectExtensions
    {
        /// <summary>
        /// Only tokens of type Integer count: a float such as 5.0, the string "5" or a JSON null
        /// all give false with value null. A stored integer outside the Int32 range makes ToInt32
        /// throw OverflowException instead of returning false.
        /// </summary>
        public static bool TryGetInt32(this JObject obj, string propName, [NotNullWhen(true)] out int? value)
        {
            if (obj is null) throw new ArgumentNullException(nameof(obj));

            // TryGetValue matches propName exactly, so the case must agree.
            if (obj.TryGetValue(propName, out JToken token))
            {
                if (token is JValue jval && jval.Type is JTokenType.Integer)
                {
                    object jvValue = jval.Value;

                    if (jvValue is IConvertible cs)
                    {
                        value = cs.ToInt32(CultureInfo.InvariantCulture);
                        return true;
                    }
                    else
                    {
                        value = default;
                        return false;
                    }
                }
            }

            value = default;
            return false;
        }

        /// <summary>
        /// Follows the same rules as TryGetInt32 but converts to Int64, so the Int32 range limit
        /// does not apply here.
        /// </summary>
        public static bool TryGetInt64(this JObject obj, string propName, [NotNullWhen(true)] out long? value)
        {
            if (obj is null) throw new ArgumentNullException(nameof(obj));

            if (obj.TryGetValue(propName, out JToken token))
            {
                if (token is JValue jval && jval.Type is JTokenType.Integer)
                {
                    if (jval.Value is IConvertible cs)
                    {
                        value = cs.ToInt64(CultureInfo.InvariantCulture);
                        return true;
                    }
                    else
                    {
                        value = default;
                        return false;
                    }
                }
            }

            value = default;
            return false;
        }
    }
}
