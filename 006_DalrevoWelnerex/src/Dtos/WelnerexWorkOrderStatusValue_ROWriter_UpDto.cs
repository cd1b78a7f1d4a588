/*
 * Upload DTO for one work order status value in ROWriter form, serialized with JSON names such as
 * "STATUS", "row_GUID" and "ROVERSION".
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dalrevo.Welnerex.Dtos
{
    public sealed class WelnerexWorkOrderStatusValue_ROWriter_UpDto
    {
        /// <summary>
        /// Every argument is stored exactly as given, with no checks.
        /// </summary>
        [JsonConstructor]
        public WelnerexWorkOrderStatusValue_ROWriter_UpDto(
            [JsonProperty("implicitNumber")] int implicitNumber,
            [JsonProperty("STATUS")] string statusDesc,
            [JsonProperty("hidden")] bool hidden,
            [JsonProperty("row_GUID")] Guid rowGuid,
            [JsonProperty("ROVERSION")] long rowVersion,
            [JsonProperty("CSGUID")] Guid csGuid,
            [JsonProperty("LICNO")] int licNo)
        {
            ImplicitNumber = implicitNumber;
            StatusDesc = statusDesc;
            Hidden = hidden;
            RowGuid = rowGuid;
            RowVersion = rowVersion;
            CSGuid = csGuid;
            LicNo = licNo;
        }

        /// <summary>
        /// Undeclared JSON properties are kept here and written back on serialization.
        /// </summary>
        [JsonExtensionData]
        public IDictionary<string, JToken> ExtensionData { get; set; } = default!;

        [JsonProperty("implicitNumber")]
        public int ImplicitNumber { get; }

        /// <summary>
        /// The JSON property "STATUS" maps to StatusDesc, and "CSGUID" and "LICNO" use the same
        /// upper-case names as the note ROWriter DTO.
        /// </summary>
        [JsonProperty("STATUS")]
        public string StatusDesc { get; }

        [JsonProperty("hidden")]
        public bool Hidden { get; }

        [JsonProperty("row_GUID")]
        public Guid RowGuid { get; }

        [JsonProperty("ROVERSION")]
        public long RowVersion { get; }

        [JsonProperty("CSGUID")]
        public Guid CSGuid { get; }

        [JsonProperty("LICNO")]
        public int LicNo { get; }
    }
}
