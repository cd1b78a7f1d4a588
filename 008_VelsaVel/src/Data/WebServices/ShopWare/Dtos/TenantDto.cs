/*
 * Holds one tenant record read from JSON, replacing missing text and tag values with empty ones so
 * that its properties are never null.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace VelsaVel.Data.WebServices.ShopWare.Dtos
{
    //docs: https://developers.shopmonkey.io/documentation/Documentation/Docs/API-v3/Resources/tenant/?h=tenant

    public class TenantDto
    {
        /// <summary>
        /// No JsonConstructor attribute is needed here, because Json.NET falls back to the single
        /// public constructor when the class has no parameterless one.
        /// </summary>
        public TenantDto(
            [JsonProperty("id")] int tenantId,
            [JsonProperty("created_at")] DateTimeOffset created,
            [JsonProperty("updated_at")] DateTimeOffset updated,
            [JsonProperty("cname")] string? cName,
            [JsonProperty("name")] string? name,
            [JsonProperty("integrator_tags")] List<string>? integratorTags)
        {
            TenantId = tenantId;
            Created = created;
            Updated = updated;
            CName = cName ?? string.Empty;
            Name = name ?? string.Empty;
            // Converting to IReadOnlyList<string> first gives List<string> and string[] a common
            // type, which the ?? operator needs in order to compile.
            IReadOnlyList<string>? tags = integratorTags;
            IntegratorTags = tags ?? Array.Empty<string>();
        }

        [JsonProperty("id")]
        public int TenantId { get; }

        [JsonProperty("created_at")]
        public DateTimeOffset Created { get; }

        [JsonProperty("updated_at")]
        public DateTimeOffset Updated { get; }

        [JsonProperty("cname")]
        public string CName { get; }

        [JsonProperty("name")]
        public string Name { get; }

        [JsonProperty("integrator_tags", NullValueHandling = NullValueHandling.Ignore)]
        public IReadOnlyList<string> IntegratorTags { get; }
    }
}
