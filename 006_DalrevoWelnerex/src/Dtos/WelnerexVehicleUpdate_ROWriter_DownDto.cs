/*
 * Vehicle fields sent in a vehicle update, keyed by upper-case JSON names. The constructor assigns
 * each value as given with no checks, so License, State and Vin may be null, and CSGuid, LicNo and
 * RowVersion take their defaults when absent.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dalrevo.Welnerex.Dtos
{
    public sealed class WelnerexVehicleUpdate_ROWriter_DownDto
    {
        [JsonProperty("CSGUID")]
        public Guid CSGuid { get; }

        [JsonProperty("LICNO")]
        public int LicNo { get; }

        /// <summary>
        /// Serialized under the key ROVERSION, unlike ROVersion in the work order update payload.
        /// </summary>
        [JsonProperty("ROVERSION")]
        public long RowVersion { get; }

        [JsonProperty("LICENSE")]
        public string License { get; }

        [JsonProperty("STATE")]
        public string State { get; }

        [JsonProperty("VIN")]
        public string Vin { get; }

        [JsonConstructor]
        public WelnerexVehicleUpdate_ROWriter_DownDto(
            [JsonProperty("CSGUID")] Guid csGuid,
            [JsonProperty("LICNO")] int licNo,
            [JsonProperty("ROVERSION")] long rowVersion,
            [JsonProperty("LICENSE")] string license,
            [JsonProperty("STATE")] string state,
            [JsonProperty("VIN")] string vin)
        {
            CSGuid = csGuid;
            LicNo = licNo;
            RowVersion = rowVersion;
            License = license;
            State = state;
            Vin = vin;
        }

        [JsonExtensionData]
        public IDictionary<string, JToken> ExtensionData { get; set; }
    }
}
