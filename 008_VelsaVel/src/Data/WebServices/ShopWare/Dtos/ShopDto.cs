/*
 * Holds one shop record read from the web service's JSON through Json.NET. Each snake_case key is
 * bound to a constructor parameter, and the values are exposed through getter-only properties
 * under the same keys. Unlike the repair order and vehicle records, this class does not implement
 * IShopWareDto and is not sealed, so its id can be reached only as ShopId.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace VelsaVel.Data.WebServices.ShopWare.Dtos
{
    public class ShopDto
    {
        /// <summary>
        /// Keys absent from the JSON arrive as null for nullable parameters, and as 0 or
        /// DateTime.MinValue for id, created_at and updated_at.
        /// </summary>
        [JsonConstructor]
        public ShopDto(
            [JsonProperty("id")] int id,
            [JsonProperty("created_at")] DateTime createdAt,
            [JsonProperty("updated_at")] DateTime updatedAt,
            [JsonProperty("identifier")] string? identifier,
            [JsonProperty("name")] string? name,
            [JsonProperty("address")] string? address,
            [JsonProperty("phone")] string? phone,
            [JsonProperty("time_zone")] string? timeZone,
            [JsonProperty("service_desk_email")] string? serviceDeskEmail,
            [JsonProperty("avg_labor_cost_cents")] int? avgLaborCostCents,
            [JsonProperty("part_tax_rate")] decimal? partTaxRate,
            [JsonProperty("labor_tax_rate")] decimal? laborTaxRate,
            [JsonProperty("hazmat_tax_rate")] decimal? hazmatTaxRate,
            [JsonProperty("sublet_tax_rate")] decimal? subletTaxRate,
            [JsonProperty("supply_fee_rate")] decimal? supplyFeeRate,
            [JsonProperty("supply_fee_name")] string supplyFeeName,
            [JsonProperty("supply_fee_cap_cents")] decimal? supplyFeeCapCents,
            [JsonProperty("mycarfax_enabled")] bool? mycarfaxEnabled,
            [JsonProperty("integrator_tags")] List<IntegratorTagDto>? integratorTags)
        {
            ShopId = id;
            CreatedAt = createdAt;
            UpdatedAt = updatedAt;
            Identifier = identifier;
            Name = name;
            Address = address;
            Phone = phone;
            TimeZone = timeZone;
            ServiceDeskEmail = serviceDeskEmail;
            // The labour cost average is an int of cents, while supply_fee_cap_cents further down
            // is a decimal. Converting int to decimal is implicit, but going from decimal back to
            // int needs an explicit cast.
            AvgLaborCostCents = avgLaborCostCents;
            PartTaxRate = partTaxRate;
            LaborTaxRate = laborTaxRate;
            HazmatTaxRate = hazmatTaxRate;
            SubletTaxRate = subletTaxRate;
            // Supply fee settings come as a rate, a display name and a cap; this type only stores
            // them and applies none of them.
            SupplyFeeRate = supplyFeeRate;
            // A missing supply_fee_name key still arrives as null, because nullable annotations
            // are not enforced at run time; the property is typed string?.
            SupplyFeeName = supplyFeeName;
            SupplyFeeCapCents = supplyFeeCapCents;
            MycarfaxEnabled = mycarfaxEnabled;
            // The list is kept as the same instance Json.NET built, behind a read-only interface.
            IntegratorTags = integratorTags;
        }

        [JsonProperty("id")]
        public int ShopId { get; }

        [JsonProperty("created_at")]
        public DateTime CreatedAt { get; }

        [JsonProperty("updated_at")]
        public DateTime UpdatedAt { get; }

        [JsonProperty("identifier")]
        public string? Identifier { get; }

        [JsonProperty("name")]
        public string? Name { get; }

        [JsonProperty("address")]
        public string? Address { get; }

        [JsonProperty("phone")]
        public string? Phone { get; }

        [JsonProperty("time_zone")]
        public string? TimeZone { get; }

        [JsonProperty("service_desk_email")]
        public string? ServiceDeskEmail { get; }

        [JsonProperty("avg_labor_cost_cents")]
        public int? AvgLaborCostCents { get; }

        [JsonProperty("part_tax_rate")]
        public decimal? PartTaxRate { get; }

        [JsonProperty("labor_tax_rate")]
        public decimal? LaborTaxRate { get; }

        [JsonProperty("hazmat_tax_rate")]
        public decimal? HazmatTaxRate { get; }

        [JsonProperty("sublet_tax_rate")]
        public decimal? SubletTaxRate { get; }

        [JsonProperty("supply_fee_rate")]
        public decimal? SupplyFeeRate { get; }

        [JsonProperty("supply_fee_name")]
        public string? SupplyFeeName { get; }

        [JsonProperty("supply_fee_cap_cents")]
        public decimal? SupplyFeeCapCents { get; }

        [JsonProperty("mycarfax_enabled")]
        public bool? MycarfaxEnabled { get; }

        [JsonProperty("integrator_tags")]
        public IReadOnlyList<IntegratorTagDto>? IntegratorTags { get; }

    }
}
