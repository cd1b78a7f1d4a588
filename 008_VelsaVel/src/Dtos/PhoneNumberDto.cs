/*
 * Holds one customer phone number as a read-only JSON object with kind, number and notes.
 * Newtonsoft.Json builds it through the annotated constructor, and any JSON properties it does not
 * recognise are kept in ExtensionData.
 */
using System.Collections.Generic;
using VelsaVel.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace VelsaVel.Dtos
{
    public class PhoneNumberDto
    {
        [JsonConstructor]
        public PhoneNumberDto
        (
            [JsonProperty(Required = Required.Always, PropertyName = "kind")]
                string kind,

            [JsonProperty(Required = Required.Always, PropertyName = "number")]
                string number,

            [JsonProperty(Required = Required.Default, PropertyName = "notes")]
                string notes
        )
        {
            // Required.Always makes deserialization fail on a missing kind or number. These null
            // checks give the same guarantee when code calls the constructor directly, as
            // RepairOrderDto.Create does.
            Kind = kind ?? throw new System.ArgumentNullException(nameof(kind));
            Number = number ?? throw new System.ArgumentNullException(nameof(number));
            // Notes may be null or absent from the JSON.
            Notes = notes;
        }

        [JsonProperty(Required = Required.Always, PropertyName = "kind")]
        public string Kind { get; }

        [JsonProperty(Required = Required.Always, PropertyName = "number")]
        public string Number { get; }

        [JsonProperty(Required = Required.Default, PropertyName = "notes")]
        public string Notes { get; }

        [JsonExtensionData]
        public IDictionary<string, JToken> ExtensionData { get; set; }
    }
}
