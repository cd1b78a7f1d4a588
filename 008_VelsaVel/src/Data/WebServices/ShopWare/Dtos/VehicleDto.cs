/*
 * Holds one vehicle record read from the web service's JSON through Json.NET. Every value is
 * passed in through the JsonConstructor and then fixed behind getter-only properties. The id
 * serves both as VehicleId and, through the explicit IShopWareDto member, as the shared Id.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace VelsaVel.Data.WebServices.ShopWare.Dtos
{
    public sealed class VehicleDto : IShopWareDto
    {
        [JsonConstructor]
        public VehicleDto(
            [JsonProperty("id")] int id,
            [JsonProperty("created_at")] DateTime createdAt,
            [JsonProperty("updated_at")] DateTime updatedAt,
            [JsonProperty("plate")] string? plate,
            [JsonProperty("detail")] string? detail,
            [JsonProperty("fleet_number")] string? fleetNumber,
            [JsonProperty("vin")] string? vin,
            [JsonProperty("year")] string? year,
            [JsonProperty("make")] string? make,
            [JsonProperty("model")] string? model,
            [JsonProperty("engine")] string? engine,
            [JsonProperty("color")] string? color,
            [JsonProperty("production_date")] DateTime? productionDate,
            [JsonProperty("registration_exp_date")] DateTime? registrationExpDate,
            [JsonProperty("customer_ids")] List<int>? customerIds,
            [JsonProperty("integrator_tags")] List<IntegratorTagDto>? integratorTags)
        {
            VehicleId = id;
            CreatedAt = createdAt;
            UpdatedAt = updatedAt;
            Plate = plate;
            Detail = detail;
            FleetNumber = fleetNumber;
            Vin = vin;
            // Year is stored as text, not as a number; this type does no parsing or range check on
            // it.
            Year = year;
            Make = make;
            Model = model;
            Engine = engine;
            Color = color;
            // Production and registration expiry dates are nullable DateTime, so absent keys leave
            // them null, unlike created_at, which falls back to DateTime.MinValue.
            ProductionDate = productionDate;
            RegistrationExpDate = registrationExpDate;
            // customer_ids links the vehicle to any number of customers by id. An empty JSON array
            // gives an empty list, and an absent key gives null.
            CustomerIds = customerIds;
            // Both lists are stored as received, without copying.
            IntegratorTags = integratorTags;
        }

        /// <summary>
        /// Explicit member, so Id appears only when the object is used as an IShopWareDto.
        /// </summary>
        int IShopWareDto.Id => VehicleId;

        [JsonProperty("id")]
        public int VehicleId { get; }

        [JsonProperty("created_at")]
        public DateTime CreatedAt { get; }

        [JsonProperty("updated_at")]
        public DateTime UpdatedAt { get; }

        [JsonProperty("plate")]
        public string? Plate { get; }

        [JsonProperty("detail")]
        public string? Detail { get; }

        [JsonProperty("fleet_number")]
        public string? FleetNumber { get; }

        [JsonProperty("vin")]
        public string? Vin { get; }

        [JsonProperty("year")]
        public string? Year { get; }

        [JsonProperty("make")]
        public string? Make { get; }

        [JsonProperty("model")]
        public string? Model { get; }

        [JsonProperty("engine")]
        public string? Engine { get; }

        [JsonProperty("color")]
        public string? Color { get; }

        [JsonProperty("production_date")]
        public DateTime? ProductionDate { get; }

        [JsonProperty("registration_exp_date")]
        public DateTime? RegistrationExpDate { get; }

        [JsonProperty("customer_ids")]
        public IReadOnlyList<int>? CustomerIds { get; }

        [JsonProperty("integrator_tags")]
        public IReadOnlyList<IntegratorTagDto>? IntegratorTags { get; }
    }
}
