/*
 * Holds the links and timestamps for one repair order's inspection as an immutable record,
 * serialized with Newtonsoft.Json under the short property names shown. All three public
 * constructors forward to one private constructor, and that constructor does every check. The key
 * prefix, key, order number, encoded inspection id and details URI must be non-null. The
 * completion time and report URI must be given together or not at all. Because the JsonConstructor
 * overload goes through the same checks, a JSON document that breaks the pairing rule fails to
 * load instead of producing a half-completed record.
 */
using System;
using Newtonsoft.Json;

namespace VelsaVel.Services.DalrevoWebServices
{
    public partial class RepairOrderLinks
    {
        /// <summary>
        /// Use this overload for an inspection that has only been created; the completion, report,
        /// audit and sent values all start as null.
        /// </summary>
        public RepairOrderLinks(
            string pkPrefix, string pk, string roNo, string encInsId,
            DateTimeOffset createdAt,
            Uri detailsUri)
            : this(default, pkPrefix, pk, roNo, encInsId, createdAt, detailsUri, default, default, default, default)
        { }

        /// <summary>
        /// Use this overload for a completed inspection. completedAt always has a value here, so a
        /// null reportUri throws ArgumentException.
        /// </summary>
        public RepairOrderLinks(
            string pkPrefix, string pk, string roNo, string encInsId,
            DateTimeOffset createdAt,
            Uri detailsUri,
            DateTimeOffset completedAt,
            Uri reportUri)
            : this(default, pkPrefix, pk, roNo, encInsId, createdAt, detailsUri, completedAt, reportUri, default, default)
        { }

        /// <summary>
        /// The parameter names match the JSON names on the properties, so a serialized instance
        /// round-trips through this constructor.
        /// </summary>
        [JsonConstructor]
        public RepairOrderLinks(
            [JsonProperty("pkPrefix")]      string pkPrefix,
            [JsonProperty("pk")]            string pk,
            [JsonProperty("roNo")]          string roNo,
            [JsonProperty("encInsId")]      string encInsId,
            [JsonProperty("createdAt")]     DateTimeOffset createdAt,
            [JsonProperty("detailsUri")]    Uri detailsUri,
            [JsonProperty("completedAt")]   DateTimeOffset? completedAt,
            [JsonProperty("reportUri")]     Uri reportUri,
            [JsonProperty("auditedAt")]     DateTimeOffset? auditedAt,
            [JsonProperty("sentAt")]        DateTimeOffset? sentAt)
            : this(default, pkPrefix, pk, roNo, encInsId, createdAt, detailsUri, completedAt, reportUri, auditedAt, sentAt)
        { }

        /// <summary>
        /// The leading parameter is passed as default and never read; it only keeps this overload
        /// distinct from the public one that has the same remaining parameters.
        /// </summary>
        private RepairOrderLinks(
            Private _,
            string pkPrefix,
            string pk,
            string roNo,
    string encInsId,
            DateTimeOffset createdAt,
            Uri detailsUri,
            DateTimeOffset? completedAt,
            Uri reportUri,
            DateTimeOffset? auditedAt,
            DateTimeOffset? sentAt)
        {
            // Null checks run in parameter order, so the first null value found names the
            // ArgumentNullException.
            this.PKPrefix = pkPrefix ?? throw new ArgumentNullException(nameof(pkPrefix));
            this.PrimaryKey = pk ?? throw new ArgumentNullException(nameof(pk));
            this.RONumber = roNo ?? throw new ArgumentNullException(nameof(roNo));
            this.InspectionIdEnc = encInsId ?? throw new ArgumentNullException(nameof(encInsId));
            this.InspectionDetailsUri = detailsUri ?? throw new ArgumentNullException(nameof(detailsUri));

            this.InspectionCreatedAt = createdAt;

            // When both values are present, both are stored. If completedAt is set but reportUri
            // is null, the else-if branch throws. If both are null, neither branch runs and both
            // properties stay null.
            if (completedAt.HasValue && reportUri != null)
            {
                this.InspectionCompletedAt = completedAt;
                this.InspectionReportUri = reportUri;
            }
            else if (completedAt.HasValue || reportUri != null)
            {
                throw new ArgumentException("Cannot have one-of completedAt and/or reportUri null. Either both must be null or none must be null.");
            }

            // Audit and sent times are stored as given, with no pairing or ordering checks against
            // the other timestamps.
            this.InspectionAuditedAt = auditedAt;
            this.InspectionSentAt    = sentAt;
        }

        [JsonProperty("pkPrefix")] public string PKPrefix             { get; }
        [JsonProperty("pk")]       public string PrimaryKey           { get; }
        [JsonProperty("roNo")]     public string RONumber             { get; }
        [JsonProperty("encInsId")] public string InspectionIdEnc      { get; }

        [JsonProperty("detailsUri")] public Uri InspectionDetailsUri  { get; }
        [JsonProperty("reportUri")]  public Uri InspectionReportUri   { get; }

        [JsonProperty("createdAt")]  public DateTimeOffset  InspectionCreatedAt   { get; }
        [JsonProperty("completedAt")]  public DateTimeOffset? InspectionCompletedAt { get; }
        [JsonProperty("auditedAt")]  public DateTimeOffset? InspectionAuditedAt   { get; }
        [JsonProperty("sentAt")]     public DateTimeOffset? InspectionSentAt      { get; }
    }
}
