/*
 * Typed try-get accessors over Json.NET JObject properties, each looking a property up by exact,
 * case-sensitive name and reporting through its return value whether a value of the wanted shape
 * was found. A missing property gives false, and so does a present property of the wrong token
 * type, since none of the accessors converts between types. A JSON null is a present JValue of
 * type Null, so the typed accessors reject it while TryGetPropertyValue and
 * TryGetPropertyValueAsJToken return it. Situations the code treats as impossible throw
 * InvalidOperationException rather than returning false.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

using Newtonsoft.Json.Linq;

using Meldanor.Utility;
using OneOf;

#nullable enable

namespace VelsaVel.Data
{
    static class JsonExtensions
    {
        /// <summary>Only returns <see langword="true"/> if the <paramref name="propertyName"/> is represented by a <see cref="JValue"/> with type <see cref="JTokenType.Boolean"/>. Does not attempt any conversion.</summary>
        public static Boolean TryGetBooleanProperty( this JObject obj, String propertyName, [NotNullWhen(returnValue: true)] out Boolean? value )
        {
            if( obj is null ) throw new ArgumentNullException( nameof(obj));
            if( propertyName is null ) throw new ArgumentNullException( nameof(propertyName));

            JProperty? prop = obj.Property( propertyName, StringComparison.Ordinal );
            // HasValues is false only for a property with no value token; a JSON null still counts
            // as a value and is judged by the type checks below.
            if( prop is null || prop.HasValues == false )
            {
                value = null;
                return false;
            }

            // Only a Boolean token passes, so the string "true" or the number 1 both give false.
            if( prop.Value is JValue v &&
                v.Type == JTokenType.Boolean
            )
            {
                value = v.Value<Boolean>();
                return true;
            }
            else
            {
                value = null;
                return false;
            }
        }

        public static Boolean TryGetPropertyValue( this JObject obj, String propertyName, [NotNullWhen(returnValue: true)] out OneOf<JValue, JObject, JArray> value )
        {
            JProperty? prop = obj.Property( propertyName, StringComparison.Ordinal );
            if( prop is null || prop.HasValues == false )
            {
                value = default;
                return false;
            }

            // Sorts the token types into the three OneOf cases: containers become JObject or
            // JArray, and all scalar kinds, Null and Undefined included, become JValue. For
            // example {"a":null} gives true with a JValue of type Null.
            switch( prop.Value.Type )
            {
            case JTokenType.Object:
                JObject o = (JObject)prop.Value;
                value = o;
                return true;
            case JTokenType.Array:
                JArray a = (JArray)prop.Value;
                value = a;
                return true;
            case JTokenType.Integer:
            case JTokenType.Float:
            case JTokenType.String:
            case JTokenType.Boolean:
            case JTokenType.Null:
            case JTokenType.Undefined:
            case JTokenType.Date:
            case JTokenType.Raw:
            case JTokenType.Bytes:
            case JTokenType.Guid:
            case JTokenType.Uri:
            case JTokenType.TimeSpan:
                JValue v = (JValue)prop.Value;
                value = v;
                return true;
            // These token types can't stand as a property's value in a well-formed JObject, so
            // meeting one throws instead of returning false.
            case JTokenType.None:
            case JTokenType.Constructor:
            case JTokenType.Property:
            case JTokenType.Comment:
                throw new InvalidOperationException( $"Encountered a {prop.Value.Type} as a JObject property value. This should never happen." );
            // Reached only for a value outside the JTokenType members listed above.
            default:
                throw ExhaustiveMatching.ExhaustiveMatch.Failed( prop.Value.Type );
            }
        }
        
        public static Boolean TryGetPropertyValueAsJToken( this JObject obj, String propertyName, [NotNullWhen(returnValue: true)] out JToken? value )
        {
            if( obj is null ) throw new ArgumentNullException( nameof(obj));
            if( propertyName is null ) throw new ArgumentNullException( nameof(propertyName));

            JProperty? prop = obj.Property( propertyName, StringComparison.Ordinal );
            if( prop is null || prop.HasValues == false )
            {
                value = null;
                return false;
            }

            value = prop.Value;

            // prop.Value is already known to exist here, so this returns true whenever the
            // property is present, JSON null included.
            return value is not null;
        }

        public static Boolean TryGetJObjectProperty( this JObject obj, String propertyName, [NotNullWhen(returnValue: true)] out JObject? value )
        {
            if( obj is null ) throw new ArgumentNullException( nameof(obj));
            if( propertyName is null ) throw new ArgumentNullException( nameof(propertyName));

            JProperty? prop = obj.Property( propertyName, StringComparison.Ordinal );
            if( prop is null || prop.HasValues == false )
            {
                value = null;
                return false;
            }

            // A pattern match, so a JSON null or an array gives false rather than throwing.
            if( prop.Value is JObject o )
            {
                value = o;
                return true;
            }

            value = null;
            return false;
        }

        public static Boolean TryGetJArrayProperty( this JObject obj, String propertyName, [NotNullWhen(returnValue: true)] out JArray? value )
        {
            if( obj is null ) throw new ArgumentNullException( nameof(obj) );
            if( propertyName is null ) throw new ArgumentNullException( nameof(propertyName) );

            JProperty? prop = obj.Property( propertyName, StringComparison.Ordinal );
            if( prop is null || prop.HasValues == false )
            {
                value = null;
                return false;
            }

            if( prop.Value is JArray a )
            {
                value = a;
                return true;
            }

            value = null;
            return false;
        }

        public static Boolean TryGetStringProperty( this JObject obj, String propertyName, [NotNullWhen(returnValue: true)] out String? value )
        {
            if( obj is null ) throw new ArgumentNullException( nameof(obj) );
            if( propertyName is null ) throw new ArgumentNullException( nameof(propertyName) );

            JProperty? prop = obj.Property( propertyName, StringComparison.Ordinal );
            if( prop is null || prop.HasValues == false )
            {
                value = null;
                return false;
            }

            // The first branch is the normal string case; the second catches a String-typed token
            // whose Value is not a String, which the code treats as impossible and throws on. Any
            // other token type, such as the number 5, gives false.
            if( prop.Value is JValue v &&
                v.Type == JTokenType.String &&
                v.Value is String s
            )
            {
                value = s;
                return true;
            }
            else if( prop.Value is JValue v2 &&
                v2.Type == JTokenType.String
            )
            {
                throw new InvalidOperationException( "Non-null JValue returned a non-String value or a null reference from `.Value`. This should never happen." );
            }
            else
            {
                value = null;
                return false;
            }
        }

        public static Boolean TryGetInt64Property( this JObject obj, String propertyName, [NotNullWhen(returnValue: true)] out Int64? value )
        {
            if( obj is null ) throw new ArgumentNullException( nameof(obj) );
            if( propertyName is null ) throw new ArgumentNullException( nameof(propertyName) );

            JProperty? prop = obj.Property( propertyName, StringComparison.Ordinal );
            if( prop is null || prop.HasValues == false )
            {
                value = null;
                return false;
            }

            // Only Integer tokens pass, so 5.0 (a Float) or "5" (a String) give false.
            if( prop.Value is JValue v &&
                v.Type == JTokenType.Integer &&
                v.Value is not null
            )
            {
                Int64 vInt64;
                // Json.NET may hold an integer as Int64, Int32 or another numeric type; other
                // IConvertible values are converted with the invariant culture, and ToInt64 throws
                // OverflowException when the number doesn't fit, for instance a UInt64 above
                // Int64.MaxValue. Json.NET keeps integers beyond Int64 range as BigInteger, which
                // isn't IConvertible and falls to the default branch.
                switch( v.Value )
                {
                case Int64 i64: vInt64 = i64; break;
                case Int32 i32: vInt64 = i32; break;
                case IConvertible iCon:
                    vInt64 = iCon.ToInt64( CultureInfo.InvariantCulture );
                    break;
                default: throw new InvalidOperationException();
                }

                value = vInt64;
                return true;
            }
            else
            {
                value = null;
                return false;
            }
        }
    }
}
