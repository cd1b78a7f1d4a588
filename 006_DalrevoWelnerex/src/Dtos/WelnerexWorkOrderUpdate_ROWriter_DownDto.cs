/*
 * Work order fields sent with a work order update, keyed by upper-case JSON names. IsSet reports
 * whether any of the four string fields passes the IsSet extension from the Internal namespace.
 * The constructor stores every argument unchecked, so any string may be null.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Dalrevo.Welnerex.Dtos.Internal;
using Newtonsoft.Json.Linq;

namespace Dalrevo.Welnerex.Dtos
{
    public sealed class WelnerexWorkOrderUpdate_ROWriter_DownDto
    {
        [JsonProperty("CSGUID")]
        public Guid CSGuid { get; }

        [JsonProperty("LICNO")]
        public int LicNo { get; }

        /// <summary>
        /// Serialized as ROVersion, unlike ROVERSION in the vehicle update payload.
        /// </summary>
        [JsonProperty("ROVersion")]
        public long RowVersion { get; }

        [JsonProperty("STATUS")]
        public string Status { get; }

        [JsonProperty("MILAGE")]
        public string Milage { get; }

        [JsonProperty("MileageIn")]
        public string MileageIn { get; }

        [JsonProperty("WRITER")]
        public string Writer { get; }

        [JsonIgnore]
        public bool IsSet
        {
            // Only Status, Milage, MileageIn and Writer are tested; CSGuid, LicNo and RowVersion
            // never affect the result. Evaluation stops at the first field for which IsSet returns
            // true.
            get => Status.IsSet()
                || Milage.IsSet()
                || MileageIn.IsSet()
                || Writer.IsSet();
        }

        [JsonConstructor]
        public WelnerexWorkOrderUpdate_ROWriter_DownDto(
            [JsonProperty("CSGUID")] Guid csGuid,
            [JsonProperty("LICNO")] int licNo,
            [JsonProperty("ROVersion")] long rowVersion,
            [JsonProperty("STATUS")] string status,
            [JsonProperty("MILAGE")] string milage,
            [JsonProperty("MileageIn")] string mileageIn,
            [JsonProperty("WRITER")] string writer)
        {
            CSGuid = csGuid;
            LicNo = licNo;
            RowVersion = rowVersion;
            Status = status;
            Milage = milage;
            MileageIn = mileageIn;
            Writer = writer;
        }

        [JsonExtensionData]
        public IDictionary<string, JToken> ExtensionData { get; set; }
    }
}
