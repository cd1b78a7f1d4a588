using System;
using System.Globalization;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace Dalrevo.Welnerex.Dtos
{
    /// <summary>
    /// Read-only converter that picks the concrete upload DTO for a BaseWelnerexEntities_UpDto from the
    /// shape of the JSON. Writing goes through the normal serializer, because CanWrite is false.
    /// </summary>
    public sealed class BaseWelnerexEntitiesJsonConverter : JsonConverter
    {
        public override bool CanRead
        {
            get { return true; }
        }

        public override bool CanWrite
        {
            get { return false; }
        }

        public override bool CanConvert(Type objectType)
        {
            if (objectType is null) throw new ArgumentNullException(nameof(objectType));
            // Matches only the exact base type. Derived types are deserialized directly and never
            // reach this converter.
            return _typeOf_BaseDto.Equals(objectType);
        }

        public override object ReadJson(
            JsonReader reader,
            Type objectType,
            object? existingValue,
            JsonSerializer serializer)
        {
            if (reader is null) throw new ArgumentNullException(nameof(reader));
            if (objectType is null) throw new ArgumentNullException(nameof(objectType));
            if (serializer is null) throw new ArgumentNullException(nameof(serializer));

            // The whole object is buffered, so it can be inspected and then bound again, because
            // the reader cannot be rewound.
            JObject jsonObj = JObject.Load(reader);

            // The `identicalPreviousUpdateToken` property (matched case-insensitively)
            // decides which DTO shape the JSON is deserialized into: whether the
            // property is present and, if present, whether the value is an
            // actual number.
            JProperty? identicalPreviousUpdateTokenProp =
                jsonObj.Property(EXPECTED_PROPERTY_NAME, StringComparison.OrdinalIgnoreCase);

            // If the `identicalPreviousUpdateToken` property is not
            // present, just deserialize as-is for an "entity update"
            // into WelnerexEntities_UpDto.
            if (identicalPreviousUpdateTokenProp is null)
            {
                // The reader has already been consumed, so binding uses jsonObj and not reader.
                return DeserializeForEntityUpdate(reader, objectType, existingValue, serializer, jsonObj);
            }

            JToken identicalPreviousUpdateTokenValue = identicalPreviousUpdateTokenProp.Value;

            // If the `identicalPreviousUpdateToken` property IS
            // present AND the value is a nonzero integer number, then
            // deserialize according to the Identical structure
            // (WelnerexEntitiesIdentical_UpDto).
            if (identicalPreviousUpdateTokenValue.Type == JTokenType.Integer
                && identicalPreviousUpdateTokenValue.Value<long>() != 0)
            {
                return DeserializeForIdenticalUpdate(reader, objectType, existingValue, serializer, jsonObj);
            }

            // If the `identicalPreviousUpdateToken` property IS
            // present AND the value is null or undefined, then
            // deserialize for an entity update.
            if (identicalPreviousUpdateTokenValue.Type == JTokenType.Null
                || identicalPreviousUpdateTokenValue.Type == JTokenType.Undefined)
            {
                return DeserializeForEntityUpdate(reader, objectType, existingValue, serializer, jsonObj);
            }

            // Any other value (zero, a non-numeric value, an array, an
            // object, ...) is invalid and signals a client-side problem.

            throw new JsonException(string.Format(
                CultureInfo.InvariantCulture,
                "Expected the matched property (named `identicalPreviousUpdateToken`) to contain either `null`"
                + " or a valid Integer value, but encountered `{0}`.",
                identicalPreviousUpdateTokenValue));
        }

        private static WelnerexEntitiesIdentical_UpDto DeserializeForIdenticalUpdate(
            JsonReader reader,
            Type objectType,
            object? existingValue,
            JsonSerializer serializer,
            JObject jsonObj)
        {
            // Uses the private serializer so that binding the derived type does not come back into
            // this converter.
            WelnerexEntitiesIdentical_UpDto? asIdentical = jsonObj.ToObject<WelnerexEntitiesIdentical_UpDto>(_jsSansDefaults);

            if (asIdentical is null)
            {
                throw new JsonException("ToObject returned null. This should never happen.");
            }

            return asIdentical;
        }

        private static WelnerexEntities_UpDto DeserializeForEntityUpdate(
            JsonReader reader,
            Type objectType,
            object? existingValue,
            JsonSerializer serializer,
            JObject jsonObj)
        {
            WelnerexEntities_UpDto? asIntegral = jsonObj.ToObject<WelnerexEntities_UpDto>(_jsSansDefaults);

            if (asIntegral is null)
            {
                throw new JsonException("ToObject returned null. This should never happen.");
            }

            return asIntegral;
        }

        private static readonly Type _typeOf_BaseDto = typeof(BaseWelnerexEntities_UpDto);

        public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        private const string EXPECTED_PROPERTY_NAME = "identicalPreviousUpdateToken";

        /// <summary>
        /// Settings carry only the contract resolver, so converters and options set on the caller's
        /// serializer do not apply to these inner reads.
        /// </summary>
        private static readonly JsonSerializerSettings _jssWithoutInfiniteRecursionInJsonConverter
             = new JsonSerializerSettings
             {
                 ContractResolver = PainfulContractResolver.Instance,
             };

        private static readonly JsonSerializer _jsSansDefaults = JsonSerializer.Create(_jssWithoutInfiniteRecursionInJsonConverter);

        private class PainfulContractResolver : DefaultContractResolver
        {
            // private constructor
            private PainfulContractResolver()
            {
            }

            /// <summary>
            /// Returning null here also skips any [JsonConverter] attribute placed on these types.
            /// </summary>
            protected override JsonConverter? ResolveContractConverter(Type objectType)
            {
                // Types derived from BaseWelnerexEntities_UpDto must not resolve back to this
                // converter, otherwise deserializing them from within the converter would
                // recurse without end.
                if (_typeOf_BaseDto.IsAssignableFrom(objectType))
                {
                    return null;
                }

                var cc = base.ResolveContractConverter(objectType);
                return cc;
            }

            public static readonly BaseWelnerexEntitiesJsonConverter.PainfulContractResolver Instance = new BaseWelnerexEntitiesJsonConverter.PainfulContractResolver();
        }
    }
}
