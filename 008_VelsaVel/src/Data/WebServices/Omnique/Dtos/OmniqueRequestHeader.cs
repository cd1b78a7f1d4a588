/*
 * Builds the header sent with each Omnique request: the company ID, the creation time in UTC, a
 * key numbered per process and a fixed app label, each read-only and serialized under its own
 * name.
 */
using Newtonsoft.Json;
using Meldanor.Utility;
using System;
using System.Threading;

namespace VelsaVel.Data.WebServices.Omnique.Dtos
{
    public class OmniqueRequestHeader
    {
        private static int _requestKeySeed;

        public OmniqueRequestHeader(int companyId)
        {
            this.CompanyId = companyId;
            this.RequestDateUtc = DateTime.UtcNow;
            // Interlocked.Increment gives each header a distinct number even across threads: the
            // first header gets 1, the second 2.
            this.RequestKey = Interlocked.Increment( ref _requestKeySeed ).FmtInv();
            this.RequestingApp = "DALREVO Prototype Client 0.1";
        }

        public static int RequestCount { get { return _requestKeySeed; } }

        #region Properties:  All serialized.
        [JsonProperty("CompanyId")]
        public int CompanyId { get; }

        [JsonProperty("RequestDateUtc")]
        [JsonConverter(typeof(OmniqueDateTimeJsonConverter))]
        public DateTime RequestDateUtc { get; }

        [JsonProperty("RequestKey")]
        public string RequestKey { get; }

        [JsonProperty("RequestingApp")]
        public string RequestingApp { get; }
        #endregion
    }
}
