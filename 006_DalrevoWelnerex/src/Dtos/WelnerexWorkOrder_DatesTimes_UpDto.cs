/*
 * Groups a work order's optional timestamps with an IsUtc flag. Every timestamp parameter is
 * optional, so JSON that omits a key or sends null leaves that property null. The constructor only
 * copies values: it neither converts them by IsUtc nor checks their order, so a Finished earlier
 * than Arrived is kept as given.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Dalrevo.Welnerex.Dtos
{
    public sealed class WelnerexWorkOrder_DatesTimes_UpDto
    {
        /// <summary>
        /// Determines whether the datetimes represented here timezone-bearing DateTimeOffset values, or naked DateTime datetimes which are assumed to be UTC.
        /// </summary>
        [JsonProperty("isUtc")]
        public bool IsUtc { get; }

        /// <summary>
        /// Each timestamp is nullable, so an absent value reads as null rather than
        /// DateTime.MinValue; check HasValue before use.
        /// </summary>
        [JsonProperty("estimateCreated")]
        public DateTime? EstimateCreated { get; }

        [JsonProperty("created")]
        public DateTime? Created { get; }

        [JsonProperty("appointment")]
        public DateTime? Appointment { get; }

        [JsonProperty("due")]
        public DateTime? Due { get; }

        [JsonProperty("arrived")]
        public DateTime? Arrived { get; }

        [JsonProperty("finished")]
        public DateTime? Finished { get; }

        [JsonProperty("paid")]
        public DateTime? Paid { get; }

        [JsonProperty("promised")]
        public DateTime? Promised { get; }

        [JsonProperty("closed")]
        public DateTime? Closed { get; }

        /// <summary>
        /// Only isUtc lacks a default; a body with no isUtc key binds it as false.
        /// </summary>
        [JsonConstructor]
        public WelnerexWorkOrder_DatesTimes_UpDto(
              [JsonProperty("isUtc")] bool isUtc
            , [JsonProperty("estimateCreated")] DateTime? estimateCreated = null
            , [JsonProperty("created")] DateTime? created = null
            , [JsonProperty("appointment")] DateTime? appointment = null
            , [JsonProperty("due")] DateTime? due = null
            , [JsonProperty("arrived")] DateTime? arrived = null
            , [JsonProperty("finished")] DateTime? finished = null
            , [JsonProperty("paid")] DateTime? paid = null
            , [JsonProperty("promised")] DateTime? promised = null
            , [JsonProperty("closed")] DateTime? closed = null
        )
        {
            IsUtc = isUtc;
            EstimateCreated = estimateCreated;
            Created = created;
            Appointment = appointment;
            Due = due;
            Arrived = arrived;
            Finished = finished;
            Paid = paid;
            Promised = promised;
            Closed = closed;
        }

        /// <summary>
        /// Collects keys that match no parameter, such as an unlisted timestamp name, and keeps
        /// them for re-serialization.
        /// </summary>
        [JsonExtensionData]
        public IDictionary<string, Newtonsoft.Json.Linq.JToken> ExtensionData { get; set; }
    }
}
