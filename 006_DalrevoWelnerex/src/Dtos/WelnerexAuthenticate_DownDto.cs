using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


namespace Dalrevo.Welnerex.Dtos
{
    /// <summary>
    /// Sign-in response holding the bearer token, its expiry and the shop and shop database it was
    /// issued for.
    /// </summary>
    public sealed class WelnerexAuthenticate_DownDto
    {
        /// <summary>
        /// Expiry is sent as seconds since 1970-01-01 UTC; this epoch turns it back into a
        /// DateTime.
        /// </summary>
        private static readonly DateTime _unixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Display name and token are required, while the bound shop database id and the message
        /// may be absent from the JSON.
        /// </summary>
        [JsonConstructor]
        public WelnerexAuthenticate_DownDto(
            [JsonProperty("nonce")] long nonce,
            [JsonProperty("shopId")] int shopId,
            [JsonProperty("targetShopDbId")] int targetShopDbId,
            [JsonProperty("displayName")] string displayName,
            [JsonProperty("token")] string bearerToken,
            [JsonProperty("tokenExpiresUnixSeconds")] long bearerTokenExpiresUnix,
            [JsonProperty("shopBoundShopDbId")] int? shopBoundShopDbId = default,
            [JsonProperty("message")] string message = null
        ) {
            this.Nonce = nonce;
            this.ShopId = shopId;
            this.TargetShopDbId = targetShopDbId;
            // Null here means the account is not bound to one shop database.
            this.ShopBoundShopDbId = shopBoundShopDbId;
            this.DisplayName = displayName ?? throw new ArgumentNullException(nameof(displayName));
            this.Message = message;
            this.BearerToken = bearerToken ?? throw new ArgumentNullException(nameof(bearerToken));
            // Kept as raw Unix seconds; BearerTokenExpiresUtc derives the DateTime, e.g. 86400
            // gives 1970-01-02 00:00 UTC.
            this.BearerTokenExpiresUnix = bearerTokenExpiresUnix;
        }

        /// <summary>
        /// A nonce, or unique sequence number, attesting to the recency of this payload.
        /// </summary>
        [JsonProperty("nonce")]
        public long Nonce { get; }

        /// <summary>
        /// Primary key to `T_ShopDemographics` in the `VelsaVel` database.
        /// </summary>
        [JsonProperty("shopId")]
        public int ShopId { get; }

        /// <summary>
        /// The `TShopId` of the Welnerex shop database that the authentication was made against.
        /// 
        /// This value is guaranteed not to have the value of `ShopBoundShopDbId` if both would have a value.
        /// </summary>
        [JsonProperty("targetShopDbId")]
        public int TargetShopDbId { get; }

        /// <summary>
        /// The `TShopId` of the Welnerex shop database to which the account is bound, unless the account is a general-purpose account.
        /// 
        /// This value, if it would have a value, is guaranteed not to match `TargetShopDbId`.
        /// </summary>
        [JsonProperty("shopBoundShopDbId")]
        public int? ShopBoundShopDbId { get; }

        /// <summary>
        /// The user's display name.
        /// </summary>
        [JsonProperty("displayName")]
        public string DisplayName { get; }

        /// <summary>
        /// A message to display to the user.
        /// </summary>
        [JsonProperty("message")]
        public string Message { get; }

        /// <summary>
        /// A bearer token issued by the server.
        /// </summary>
        [JsonProperty("token")]
        public string BearerToken { get; }

        /// <summary>
        /// The expiry time of the bearer token, as Unix seconds.
        /// </summary>
        [JsonProperty("tokenExpiresUnixSeconds")]
        public long BearerTokenExpiresUnix { get; }

        /// <summary>
        /// Accessor for `BearerTokenExpiresUnix` as a <see cref="DateTime"/>.
        /// </summary>
        [JsonIgnore]
        public DateTime BearerTokenExpiresUtc => unchecked(_unixEpoch.AddSeconds((double)this.BearerTokenExpiresUnix));

        /// <summary>
        /// Overflow members sent untransacted.
        /// </summary>
        [JsonExtensionData]
        public IDictionary<string, JToken> ExtensionData { get; set; }
    }
}
