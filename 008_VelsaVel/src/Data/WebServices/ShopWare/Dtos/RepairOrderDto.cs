/*
 * Holds one repair order as read from the web service's JSON through Json.NET. The constructor
 * marked JsonConstructor receives every field by its snake_case key, and the getter-only
 * properties expose the same values under the same keys when the object is serialized again.
 * Values are fixed at construction, while the three lists are stored as given and not copied. The
 * IShopWareDto Id comes from the order's id, so code working over several record types can handle
 * this one in the same way.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Dalrevo.Welnerex.Dtos;

namespace VelsaVel.Data.WebServices.ShopWare.Dtos
{
    public sealed class RepairOrderDto : IShopWareDto
    {
        /// <summary>
        /// Json.NET matches each JSON key to the parameter with the same JsonProperty name. Absent
        /// keys arrive as null for nullable parameters, and as 0 or DateTime.MinValue for id,
        /// created_at and updated_at.
        /// </summary>
        [JsonConstructor]
        public RepairOrderDto(
            [JsonProperty("id")] int id,
            [JsonProperty("created_at")] DateTime createdAt,
            [JsonProperty("updated_at")] DateTime updatedAt,
            [JsonProperty("number")] int? number,
            [JsonProperty("odometer")] int? odometer,
            [JsonProperty("odometer_out")] int? odometerOut,
            [JsonProperty("state")] SWRepairOrderStatus status,
            [JsonProperty("customer_id")] int? customerId,
            [JsonProperty("technician_id")] int? technicianId,
            [JsonProperty("advisor_id")] int? advisorId,
            [JsonProperty("vehicle_id")] int? vehicleId,
            [JsonProperty("detail")] string? detail,
            [JsonProperty("preferred_contact_type")] string? preferredContactType,
            [JsonProperty("part_discount_cents")] int? partDiscountCents,
            [JsonProperty("labor_discount_cents")] int? laborDiscountCents,
            [JsonProperty("shop_id")] int? shopId,
            [JsonProperty("status_id")] int? statusId,
            [JsonProperty("taxable")] bool? taxable,
            [JsonProperty("customer_source")] string? customerSource,
            [JsonProperty("supply_fee_cents")] int? supplyFeeCents,
            [JsonProperty("part_discount_percentage")] decimal? partDiscountPercentage,
            [JsonProperty("labor_discount_percentage")]decimal? laborDiscountPercentage,
            [JsonProperty("started_at")] DateTime? startedAt,
            [JsonProperty("closed_at")] DateTime? closedAt,
            [JsonProperty("picked_up_at")] DateTime? pickedUpAt,
            [JsonProperty("due_in_at")] DateTime? dueInAt,
            [JsonProperty("due_out_at")] DateTime? dueOutAt,
            [JsonProperty("part_tax_rate")] decimal? partTaxRate,
            [JsonProperty("labor_tax_rate")]decimal? laborTaxRate,
            [JsonProperty("hazmat_tax_rate")] decimal? hazmatTaxRate,
            [JsonProperty("sublet_tax_rate")] decimal? subletTaxRate,
            [JsonProperty("services")] List<ServiceDto>? services,
            [JsonProperty("payments")] List<PaymentDto>? payments,
            [JsonProperty("integrator_tags")] List<IntegratorTagDto>? integratorTags,
            [JsonProperty("label")] LabelDto? label)
        {
            // The JSON id becomes RepairOrderId here and is also the value returned through
            // IShopWareDto.Id.
            RepairOrderId = id;
            CreatedAt = createdAt;
            UpdatedAt = updatedAt;
            Number = number;
            Odometer = odometer;
            OdometerOut = odometerOut;
            // The state key feeds Status, typed SWRepairOrderStatus, while status_id is a separate
            // nullable int; this class does not link the two.
            Status = status;
            CustomerId = customerId;
            TechnicianId = technicianId;
            AdvisorId = advisorId;
            VehicleId = vehicleId;
            Detail = detail;
            PreferredContactType = preferredContactType;
            // Discounts come in two forms kept side by side: fixed amounts in whole cents as int,
            // and percentages as decimal. Neither is computed from the other.
            PartDiscountCents = partDiscountCents;
            LaborDiscountCents = laborDiscountCents;
            ShopId = shopId;
            StatusId = statusId;
            Taxable = taxable;
            CustomerSource = customerSource;
            SupplyFeeCents = supplyFeeCents;
            PartDiscountPercentage = partDiscountPercentage;
            LaborDiscountPercentage = laborDiscountPercentage;
            // Each of these timestamps may be absent and then stays null.
            StartedAt = startedAt;
            ClosedAt = closedAt;
            PickedUpAt = pickedUpAt;
            DueInAt = dueInAt;
            DueOutAt = dueOutAt;
            // Tax rates stay decimal, so they keep their exact decimal digits instead of being
            // rounded by binary floating point.
            PartTaxRate = partTaxRate;
            LaborTaxRate = laborTaxRate;
            HazmatTaxRate = hazmatTaxRate;
            SubletTaxRate = subletTaxRate;
            // The deserialized List instances are stored directly behind IReadOnlyList properties.
            // This object offers no way to add or remove items, but each list is the same instance
            // that was passed in.
            Services = services;
            Payments = payments;
            IntegratorTags = integratorTags;
            Label = label;
        }

        /// <summary>
        /// Explicit interface implementation: Id is visible only through an IShopWareDto reference,
        /// while the class itself exposes RepairOrderId.
        /// </summary>
        int IShopWareDto.Id => RepairOrderId;

        /// <summary>
        /// The constructor parameter and this property both use the key id, so serializing an
        /// instance writes it back as id, not RepairOrderId.
        /// </summary>
        [JsonProperty("id")]
        public int RepairOrderId { get; }

        [JsonProperty("created_at")]
        public DateTime CreatedAt { get; }

        [JsonProperty("updated_at")]
        public DateTime UpdatedAt { get; }

        [JsonProperty("number")]
        public int? Number { get; }

        [JsonProperty("odometer")]
        public int? Odometer { get; }

        [JsonProperty("odometer_out")]
        public int? OdometerOut { get; }

        [JsonProperty("state")]
        public SWRepairOrderStatus Status { get; }

        [JsonProperty("customer_id")]
        public int? CustomerId { get; }

        [JsonProperty("technician_id")]
        public int? TechnicianId { get; }

        [JsonProperty("advisor_id")]
        public int? AdvisorId { get; }

        [JsonProperty("vehicle_id")]
        public int? VehicleId { get; }

        [JsonProperty("detail")]
        public string? Detail { get; }

        [JsonProperty("preferred_contact_type")]
        public string? PreferredContactType { get; }

        [JsonProperty("part_discount_cents")]
        public int? PartDiscountCents { get; }

        [JsonProperty("labor_discount_cents")]
        public int? LaborDiscountCents { get; }

        [JsonProperty("shop_id")]
        public int? ShopId { get; }

        [JsonProperty("status_id")]
        public int? StatusId { get; }

        [JsonProperty("taxable")]
        public bool? Taxable { get; }

        [JsonProperty("customer_source")]
        public string? CustomerSource { get; }

        [JsonProperty("supply_fee_cents")]
        public int? SupplyFeeCents { get; }

        [JsonProperty("part_discount_percentage")]
        public decimal? PartDiscountPercentage { get; }

        [JsonProperty("labor_discount_percentage")]
        public decimal? LaborDiscountPercentage { get; }

        [JsonProperty("started_at")]
        public DateTime? StartedAt { get; }

        [JsonProperty("closed_at")]
        public DateTime? ClosedAt { get; }

        [JsonProperty("picked_up_at")]
        public DateTime? PickedUpAt { get; }

        [JsonProperty("due_in_at")]
        public DateTime? DueInAt { get; }

        [JsonProperty("due_out_at")]
        public DateTime? DueOutAt { get; }

        [JsonProperty("part_tax_rate")]
        public decimal? PartTaxRate { get; }

        [JsonProperty("labor_tax_rate")]
        public decimal? LaborTaxRate { get; }

        [JsonProperty("hazmat_tax_rate")]
        public decimal? HazmatTaxRate { get; }

        [JsonProperty("sublet_tax_rate")]
        public decimal? SubletTaxRate { get; }

        [JsonProperty("services")]
        public IReadOnlyList<ServiceDto>? Services { get; }

        [JsonProperty("payments")]
        public IReadOnlyList<PaymentDto>? Payments { get; }

        [JsonProperty("integrator_tags")]
        public IReadOnlyList<IntegratorTagDto>? IntegratorTags { get; }

        [JsonProperty("label")]
        public LabelDto? Label { get; }
    }
}
