/*
 * Lets Newtonsoft.Json read and write IPAddress values as text. Reading accepts a string token or
 * a byte array, and turns anything unparsable or of another type into null rather than an error.
 * Writing emits the address string or JSON null, and throws for any other object.
 */
using System;
using System.Net;
using Newtonsoft.Json;

#nullable enable

namespace Dalrevo.Kanban.Dtos;

public sealed class IPAddressConverter : JsonConverter
{
    public override bool CanConvert(Type objectType)
    {
        // The comparison is exact, so types derived from IPAddress do not match.
        return objectType == typeof(IPAddress);
    }


    public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
    {
        if (reader == null)
        {
            throw new ArgumentNullException(nameof(reader));
        }
        if (objectType == null)
        {
            throw new ArgumentNullException(nameof(objectType));
        }
        if (serializer == null)
        {
            throw new ArgumentNullException(nameof(serializer));
        }

        // JSON null arrives with a null Value and falls to the last branch, returning null.
        // Numbers and other tokens do the same, and existingValue is ignored.
        if (reader.Value is string s)
        {
            if (IPAddress.TryParse(s, out IPAddress? ip)) return ip;
            else                                          return null;
        }
        else if (reader.Value is byte[] bytes)
        {
            try
            {
                // The constructor takes a 4-byte IPv4 or 16-byte IPv6 array. Other lengths throw
                // ArgumentException, which becomes null.
                return new IPAddress(bytes);
            }
            catch (ArgumentException)
            {
                return null;
            }
        }
        else
        {
            return null;
        }
    }


    public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
    {
        if (writer == null)
        {
            throw new ArgumentNullException(nameof(writer));
        }
        if (serializer == null)
        {
            throw new ArgumentNullException(nameof(serializer));
        }

        if (value is IPAddress ip)
        {
            // The text written here is the form IPAddress.TryParse in ReadJson reads back.
            writer.WriteValue(ip.ToString());
        }
        else if (value == null)
        {
            writer.WriteNull();
        }
        else
        {
            throw new ArgumentException("Expected an IPAddress object instance or a null reference.", nameof(value));
        }
    }
}
