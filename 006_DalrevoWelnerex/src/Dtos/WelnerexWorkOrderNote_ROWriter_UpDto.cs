/*
 * Holds one named text note for a work order's Notes list. Both values are required to be non-null
 * but may be empty strings, and unmatched JSON keys go to ExtensionData.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Dalrevo.Welnerex.Dtos
{
    public sealed class WelnerexWorkOrderNote_ROWriter_UpDto
    {
        [JsonProperty("fieldName")]
        public string FieldName { get; }

        [JsonProperty("text")]
        public string Text { get; }

        [JsonConstructor]
        public WelnerexWorkOrderNote_ROWriter_UpDto(
              [JsonProperty("fieldName")] string fieldName
            , [JsonProperty("text")] string text)
        {
            // FieldName is checked first, so when both are null the exception names fieldName.
            FieldName = fieldName ?? throw new ArgumentNullException(nameof(fieldName));
            Text = text ?? throw new ArgumentNullException(nameof(text));
        }

        [JsonExtensionData]
        public IDictionary<string, Newtonsoft.Json.Linq.JToken> ExtensionData { get; set; }
    }
}
