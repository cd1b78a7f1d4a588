/*
 * Describes a vehicle as JSON for the Omnique service: its ID, year, make, model, plate and state
 * code, VIN, engine details, another ID number and a royalty flag. Every property is nullable and
 * left out of the output when null.
 */
using Newtonsoft.Json;

namespace VelsaVel.Data.WebServices.Omnique.Dtos
{
    public class VehicleDto
    {
        #region Properties.
        /// <summary>
        /// Keys are written exactly as spelled: here it is VehicleID with a capital ID, while
        /// TicketDto uses Id, so changing the case changes the JSON.
        /// </summary>
        [JsonProperty( "VehicleID", NullValueHandling = NullValueHandling.Ignore )]
        public int? VehicleID { get; set; }

        [JsonProperty( "Year", NullValueHandling = NullValueHandling.Ignore )]
        public int? Year { get; set; }

        [JsonProperty( "Make", NullValueHandling = NullValueHandling.Ignore )]
        public string Make { get; set; }

        [JsonProperty( "Model", NullValueHandling = NullValueHandling.Ignore )]
        public string Model { get; set; }

        [JsonProperty( "License", NullValueHandling = NullValueHandling.Ignore )]
        public string License { get; set; }

        [JsonProperty( "VIN", NullValueHandling = NullValueHandling.Ignore )]
        public string VIN { get; set; }

        [JsonProperty( "Package", NullValueHandling = NullValueHandling.Ignore )]
        public string Package { get; set; }

        [JsonProperty( "EngineType", NullValueHandling = NullValueHandling.Ignore )]
        public string EngineType { get; set; }

        /// <summary>
        /// EngineSize is text rather than a number, so any unit or format in it is passed through
        /// unchanged.
        /// </summary>
        [JsonProperty( "EngineSize", NullValueHandling = NullValueHandling.Ignore )]
        public string EngineSize { get; set; }

        [JsonProperty( "LicenseStateCode", NullValueHandling = NullValueHandling.Ignore )]
        public string LicenseStateCode { get; set; }

        [JsonProperty( "OtherIDNumber", NullValueHandling = NullValueHandling.Ignore )]
        public string OtherIDNumber { get; set; }

        [JsonProperty( "RoyaltyExempt", NullValueHandling = NullValueHandling.Ignore )]
        public bool? RoyaltyExempt { get; set; }
        #endregion
    }
}
