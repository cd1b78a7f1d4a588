/*
 * Converts ID structs of type TId, and nullable TId?, to and from JSON for Newtonsoft.Json.
 * Writing emits the ID's Value. Reading accepts only a JSON string or null. A non-empty string is
 * parsed by one shared static TIdFactory. An empty string or null becomes null for TId? and throws
 * for TId. Each type check compares against typeof(TId) and typeof(TId?), cached in static fields.
 */
using System;
using Newtonsoft.Json;
using Meldanor.Utility;

namespace VelsaVel.Data.WebServices.ShopMonkey;

/// <summary>
/// The struct constraints let the factory be created with new TIdFactory() and make TId? a
/// Nullable&lt;TId&gt;, so one converter serves both the plain and nullable property types.
/// </summary>
public sealed class ShopMonkeyIdJsonConverter2<TId, TIdFactory> : JsonConverter
    where TId: struct, IShopMonkeyEntityId
    where TIdFactory: struct, IShopMonkeyEntityIdFactory<TId>
{
    // - Public Properties

    public override bool CanRead => true;
    public override bool CanWrite => true;

    // - Public Methods

    public override bool CanConvert(Type objectType)
    {
        // Exact equality is enough here because a struct type cannot be derived from.
        if ( objectType == _typeOf ) return true;
        if ( objectType == _typeOfNullable ) return true;
        return false;
    }

    public override void WriteJson(
        JsonWriter writer,
        object? value,
        JsonSerializer serializer)
    {
        if ( writer == null ) throw new ArgumentNullException( nameof(writer) );
        if ( value == null ) throw new ArgumentNullException( nameof(value), "This is unexpected despite the nullable annotation." );

        // A TId? that holds a value boxes as a plain TId, so this one pattern covers values of
        // both registered property types.
        if ( value is TId id )
        {
            var idValue = id.Value;
            writer.WriteValue( idValue );
            return;
        }
        else
        {
            throw new ArgumentException(
                "Unexpected value type: {0}, but expected a {1} value.".FmtInv(
                    value.GetType().FullName,
                    typeof(TId).FullName
                ),
                nameof(value)
            );
        }
    }

    public override object? ReadJson(
        JsonReader reader,
        Type objectType,
        object? existingValue,
        JsonSerializer serializer)
    {
        if ( reader == null ) throw new ArgumentNullException( nameof(reader) );
        if ( objectType == null ) throw new ArgumentNullException( nameof(objectType) );
        if ( serializer == null ) throw new ArgumentNullException( nameof(serializer) );

        if ( reader.TokenType == JsonToken.String )
        {
            string? idText = (string?)reader.Value;
            // The null-forgiving operator assumes a String token always carries a non-null string
            // Value; an empty string is handled separately because it never reaches the factory.
            if ( idText!.Length == 0 )
            {
                if ( objectType == _typeOfNullable )
                {
                    return null;
                }
                else if ( objectType == _typeOf )
                {
                    throw new JsonSerializationException(
                        "Cannot deserialize an empty-string (at `{0}`) to a non-nullable {1} value.".Fmt(
                            reader.Path,
                            _typeOf.Name
                        )
                    );
                }
                else
                {
                    throw new JsonSerializationException(
                        "Unexpected JsonConvert.ReadJson `objectType` (`{0}``), but expected either `{1}`` or `{2}`.".Fmt(
                            objectType.FullName,
                            _typeOf.FullName,
                            _typeOfNullable.FullName
                        )
                    );
                }
            }
            else
            {
                // The factory alone decides whether the text is a valid ID; when it refuses, the
                // exception reports the raw text and the JSON path.
                if ( _factory!.TryCreate(
                        idText,
                        out TId? id ) )
                {
                    // Returning the unwrapped TId boxes a plain TId, which the serializer can
                    // assign to either a TId or a TId? property.
                    return id!.Value;
                }
                else
                {
                    throw new JsonSerializationException(
                        "JSON contains an invalid JSON-string for a {0}-typed property (at `{1}`). The string is \"{2}\".".Fmt(
                            _typeOf.Name,
                            reader.Path,
                            idText
                        )
                    );
                }
            }
        }
        else if ( reader.TokenType == JsonToken.Null )
        {
            if ( objectType == _typeOfNullable )
            {
                return null;
            }
            else if ( objectType == _typeOf )
            {
                throw new JsonSerializationException(
                    "Cannot deserialize a JSON `null` value (at `{0}`) to a non-nullable {1} value.".Fmt(
                        reader.Path,
                        _typeOf.Name
                    )
                );
            }
            else
            {
                throw new JsonSerializationException(
                    "Unexpected JsonConvert.ReadJson `objectType` (`{0}``), but expected either `{1}`` or `{2}`.".Fmt(
                        objectType.FullName,
                        _typeOf.FullName,
                        _typeOfNullable.FullName
                    )
                );
            }
        }
        else
        {
            // Numbers, booleans and any other token are rejected, so an ID must arrive as a quoted
            // string or a null.
            throw new JsonSerializationException( "Unexpected JsonReader.TokenType`: " + reader.TokenType );
        }
    }

    // - Fields

    private static readonly TIdFactory _factory = new TIdFactory();
    private static readonly Type _typeOf = typeof(TId);
    private static readonly Type _typeOfNullable = typeof(TId?);
}
