/*
 * Carries one vehicle record under the JSON names in its attributes. The constructor requires only
 * VehNo and stores every other value as given, so missing strings stay null and missing Guid, int
 * and long keys bind as Guid.Empty and 0. Properties have getters only, except ExtensionData.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Dalrevo.Welnerex.Dtos
{
    public sealed class WelnerexVehicle_ROWriter_UpDto
    {
        /// <summary>
        /// For truth-in-nomenclature -> the relational vehicle ID.
        /// </summary>
        [JsonProperty("VEH_NO")]
        public string VehNo { get; }

        [JsonProperty("CUST_NO")]
        public string CustNo { get; }

        [JsonProperty("FLEET_NO")]
        public string FleetNo { get; }

        /// <summary>
        /// StringLength(4) is metadata only: neither the constructor nor Json.NET rejects a longer
        /// Make, so a five-character value passes unless a DataAnnotations validator is run on the
        /// object.
        /// </summary>
        [JsonProperty("MAKE")]
        [StringLength(4)]
        public string Make { get; }

        [JsonProperty("makeDesc")]
        public string MakeDesc { get; }

        /// <summary>
        /// The description of a vehicle's make/model (e.g. Cadillac Escalade EXT 2002-06)
        /// </summary>
        [JsonProperty("makeNameDesc")]
        public string MakeNameDesc { get; }

        [JsonProperty("engine")]
        public string Engine { get; }

        /// <summary>
        /// The JSON key is transmission while the property is Trans, so code reading the serialized
        /// form must use the attribute name.
        /// </summary>
        [JsonProperty("transmission")]
        public string Trans { get; }

        [JsonProperty("CSGUID")]
        public Guid CSGuid { get; }

        [JsonProperty("LICNO")]
        public int LicNo { get; }

        [JsonProperty("row_GUID")]
        public Guid RowGuid { get; }

        /// <summary>
        /// Spelled ROVERSION here, while the work order type uses ROVersion; serialization writes
        /// each exactly as given.
        /// </summary>
        [JsonProperty("ROVERSION")]
        public long RowVersion { get; }

        [JsonProperty("VNOTES")]
        public string VNotes { get; }

        [JsonConstructor]
        public WelnerexVehicle_ROWriter_UpDto(
            [JsonProperty("VEH_NO")] string vehNo,
            [JsonProperty("CUST_NO")] string custNo,
            [JsonProperty("FLEET_NO")] string fleetNo,
            [JsonProperty("MAKE")] string make,
            [JsonProperty("makeDesc")] string makeDesc,
            [JsonProperty("makeNameDesc")] string makeNameDesc,
            [JsonProperty("engine")] string engine,
            [JsonProperty("transmission")] string trans,
            [JsonProperty("CSGUID")] Guid csGuid,
            [JsonProperty("LICNO")] int licNo,
            [JsonProperty("row_GUID")] Guid rowGuid,
            [JsonProperty("ROVERSION")] long rowVersion,
            [JsonProperty("VNOTES")] string vNotes
        )
        {
            VehNo = vehNo ?? throw new ArgumentNullException(nameof(vehNo));
            CustNo = custNo;
            FleetNo = fleetNo;
            Make = make;
            MakeDesc = makeDesc;
            MakeNameDesc = makeNameDesc;
            Engine = engine;
            Trans = trans;
            CSGuid = csGuid;
            LicNo = licNo;
            RowGuid = rowGuid;
            RowVersion = rowVersion;
            VNotes = vNotes;
        }
                 
        /// <summary>
        /// Holds JSON properties with no matching member, so they survive a read and are written
        /// back on serialize.
        /// </summary>
        [JsonExtensionData]
        public IDictionary<string, Newtonsoft.Json.Linq.JToken> ExtensionData { get; set; }
    }
}
