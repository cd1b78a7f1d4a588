/*
 * Carries one work order record under the JSON names in its attributes, plus its list of notes.
 * The constructor requires RONo and a Notes list free of null entries, and copies every other
 * value unchecked. Absent Guid, int, long and bool keys therefore bind as Guid.Empty, 0 and false.
 * Properties have getters only, apart from ExtensionData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Dalrevo.Welnerex.Dtos
{
    public sealed class WelnerexWorkOrder_ROWriter_UpDto
    {
        /// <summary>
        /// Unique work order ID.
        /// </summary>
        [JsonProperty("CSGUID")]
        public Guid CSGuid { get; }

        [JsonProperty("LICNO")]
        public int LicNo { get; }

        /// <summary>
        /// Mandatory rowguid for SQL Server.
        /// </summary>
        [JsonProperty("row_GUID")]
        public Guid RowGuid { get; }

        /// <summary>
        /// The human readable order / ro number.
        /// </summary>
        [JsonProperty("RO_NO")]
        public string RONo { get; }

        /// <summary>
        /// For optimistic concurrency (SQL Server ROVERSION compliant).
        /// </summary>
        [JsonProperty("ROVersion")]
        public long RowVersion { get; }

        [JsonProperty("CUST_NO")]
        public string CustNo { get; }

        [JsonProperty("VEH_NO")]
        public string VehNo { get; }

        [JsonProperty("WRITER")]
        public string Writer { get; }

        [JsonProperty("PRIMARYTECH")]
        public string PrimaryTech { get; }

        [JsonProperty("STATUS")]
        public string Status { get; }

        /// <summary>
        /// Stored as a bool, so a missing REC_status key reads as false.
        /// </summary>
        [JsonProperty("REC_status")]
        public bool REC_Status { get; }

        /// <summary>
        /// MileageIn and Milage are separate keys, both kept as strings without parsing, so no
        /// numeric format is enforced.
        /// </summary>
        [JsonProperty("MileageIn")]
        public string MileageIn { get; }

        [JsonProperty("MILAGE")]
        public string Milage { get; }

        [JsonProperty("Notes")]
        public IReadOnlyList<WelnerexWorkOrderNote_ROWriter_UpDto> Notes { get; }

        /// <summary>
        /// Each parameter carries the same JsonProperty name as its property; a key renamed in only
        /// one place would no longer line up between reading and writing.
        /// </summary>
        [JsonConstructor]
        public WelnerexWorkOrder_ROWriter_UpDto
        (
              [JsonProperty("CSGUID")] Guid csGuid
            , [JsonProperty("LICNO")] int licNo
            , [JsonProperty("row_GUID")] Guid rowGuid
            , [JsonProperty("RO_NO")] string roNo
            , [JsonProperty("ROVersion")] long rowVersion
            , [JsonProperty("CUST_NO")] string custNo
            , [JsonProperty("VEH_NO")] string vehNo
            , [JsonProperty("WRITER")] string writer
            , [JsonProperty("PRIMARYTECH")] string primaryTech
            , [JsonProperty("STATUS")] string status
            , [JsonProperty("REC_status")] bool rEC_Status
            , [JsonProperty("MileageIn")] string mileageIn
            , [JsonProperty("MILAGE")] string milage
            , [JsonProperty("Notes")] IReadOnlyList<WelnerexWorkOrderNote_ROWriter_UpDto> notes
        )
        {
            CSGuid = csGuid;
            LicNo = licNo;
            RowGuid = rowGuid;
            // RONo is checked before notes, so when both are null the exception names roNo.
            RONo = roNo ?? throw new ArgumentNullException(nameof(roNo));
            RowVersion = rowVersion;
            CustNo = custNo;
            VehNo = vehNo;
            Writer = writer;
            PrimaryTech = primaryTech;
            Status = status;
            REC_Status = rEC_Status;
            MileageIn = mileageIn;
            Milage = milage;
            // Notes must be present but may be empty: for example [] is accepted, while [note,
            // null] throws an ArgumentException naming notes.
            Notes = notes ?? throw new ArgumentNullException(nameof(notes));
            if (notes?.Any(i => i == null) ?? false)
            {
                throw new ArgumentException($"Collection cannot contain null entries, but at least 1 null was encountered in this parameter argument.", nameof(notes));
            }
        }

        /// <summary>
        /// Unmatched keys are kept here and written back on serialize.
        /// </summary>
        [JsonExtensionData]
        public IDictionary<string, Newtonsoft.Json.Linq.JToken> ExtensionData { get; set; }
    }
}
