/*
 * Error detail attached to a receipt, holding an error kind, a message and whether a rollback
 * happened. Unlike the other receipt types, this class is not sealed.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dalrevo.Welnerex.Dtos
{
    public class WelnerexEntityUpdate_ReceiptErrorDto
    {
        [JsonProperty("errorKind")]
        public UpdateErrorKind ErrorKind { get; }

        [JsonProperty("errorDetails")]
        public string ErrorDetails { get; }

        [JsonProperty("didRollback")]
        public bool DidRollback { get; }

        [JsonConstructor]
        public WelnerexEntityUpdate_ReceiptErrorDto(
            [JsonProperty("errorKind")] UpdateErrorKind errorKind,
            [JsonProperty("errorDetails")] string errorDetails,
            [JsonProperty("didRollback")] bool didRollback)
        {
            // A missing errorKind or didRollback gives the type's default. Only errorDetails is
            // required, and a null there throws.
            ErrorKind = errorKind;
            ErrorDetails = errorDetails ?? throw new ArgumentNullException(nameof(errorDetails));
            DidRollback = didRollback;
        }

        [JsonExtensionData]
        public IDictionary<string, JToken> ExtensionData { get; set; }
    }
}
