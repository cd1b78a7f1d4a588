using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Dalrevo.Welnerex.Dtos
{
    /// <summary>
    /// Vehicle as uploaded. Make, model, year, plate and plate issuer are required and may not be
    /// null, while VIN and the ROWriter detail are optional.
    /// </summary>
    public sealed class WelnerexVehicle_UpDto
    {
        /// <summary>
        /// For vehicles from other sources may not be available (PDC_ARBase imports); a good candidate for a service-level unique key combo:<para></para>
        /// Make + Model + Year + StateIssuer + Plate
        /// </summary>
        [JsonProperty("vin")]
        public string Vin { get; }

        [JsonProperty("make")]
        public string Make { get; }

        [JsonProperty("model")]
        public string Model { get; }

        [JsonProperty("modelYear")]
        public string ModelYear { get; }

        /// <summary>
        /// Either this _or_ the <see cref="Vin"/> (or both) must be specified for the sync-down to operate.<para></para>
        /// If this property is used, then the next property of "StateIssuer" is absolutely required.<para></para>
        /// Used primarily for work order lookups.
        /// </summary>
        [JsonProperty("plate")]
        public string Plate { get; }

        /// <summary>
        /// Used primarily for work order lookups (see notes on "Plate" property).
        /// </summary>
        [JsonProperty("plateIssuer")]
        public string PlateIssuer { get; }
        
        [JsonProperty("fromROWriter")]
        public WelnerexVehicle_ROWriter_UpDto FromROWriter { get; }

        /// <summary>
        /// Vin and fromROWriter default to null, so JSON without them still binds. A missing
        /// required field throws ArgumentNullException during deserialization.
        /// </summary>
        [JsonConstructor]
        public WelnerexVehicle_UpDto(
            [JsonProperty("make")] string make,
            [JsonProperty("model")] string model,
            [JsonProperty("modelYear")] string modelYear,
            
            [JsonProperty("plate")] string plate,
            [JsonProperty("plateIssuer")] string plateIssuer,

            [JsonProperty("vin")] string vin = null,

            [JsonProperty("fromROWriter")] WelnerexVehicle_ROWriter_UpDto fromROWriter = null
        )
        {
            // Vin is the only identifying field allowed to be null, so vehicles without one are
            // still accepted.
            Vin = vin;
            Make = make ?? throw new ArgumentNullException(nameof(make));
            Model = model ?? throw new ArgumentNullException(nameof(model));
            ModelYear = modelYear ?? throw new ArgumentNullException(nameof(modelYear));
            // Plate and PlateIssuer are both mandatory here, so the constructor enforces the
            // plate-plus-issuer pairing. An empty string still passes, though.
            Plate = plate ?? throw new ArgumentNullException(nameof(plate));
            PlateIssuer = plateIssuer ?? throw new ArgumentNullException(nameof(plateIssuer));
            FromROWriter = fromROWriter;
        }

        /// <summary>
        /// Keeps undeclared JSON fields across a round trip.
        /// </summary>
        [JsonExtensionData]
        public IDictionary<string, Newtonsoft.Json.Linq.JToken> ExtensionData { get; set; }
    }
}
