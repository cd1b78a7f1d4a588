/*
 * Holds the paging summary returned with a list response. HasMore and Total come only through the
 * constructor and are read-only, so a payload missing either yields false or 0. Sums and
 * LastRefreshedAt are optional extras with public setters.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using VelsaVel.Data.WebServices.ShopMonkey.Types;

namespace VelsaVel.Data.WebServices.ShopMonkey.Dtos {
    public sealed class SMListMeta : BaseDto {
        [JsonConstructor]
        public SMListMeta([JsonProperty("hasMore")] bool hasMore, [JsonProperty("total")] long total) {
            HasMore = hasMore;
            Total = total;
        }
        [JsonProperty("hasMore")]
        public bool HasMore { get; }
        [JsonProperty("total")]
        public long Total { get; }
        [JsonProperty("sums")]
        public JObject Sums { get; set; }
        [JsonProperty("lastRefreshedAt")]
        public DateTime? LastRefreshedAt { get; set; }
    }
}
