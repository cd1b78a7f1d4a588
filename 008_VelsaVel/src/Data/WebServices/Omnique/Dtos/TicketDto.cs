/*
 * Carries one repair ticket as JSON for the Omnique service: identifiers, dates, status, mileage,
 * money subtotals, fees, taxes, coupon amounts, and the nested customer and vehicle. Json.NET maps
 * each property to the key named in its attribute. The class has no logic, so values are kept
 * exactly as set or read.
 */
using Newtonsoft.Json;
using System;

namespace VelsaVel.Data.WebServices.Omnique.Dtos
{
    #pragma warning disable CS0612  // 'member' is obsolete
    public class TicketDto
    {
        #region Properties.
        /// <summary>
        /// Every property is nullable and marked NullValueHandling.Ignore. When writing, an unset
        /// property is left out of the JSON instead of being written as null, so a partly filled
        /// ticket carries only the fields that were set. When reading, a JSON null is skipped and
        /// the property stays null.
        /// </summary>
        [JsonProperty( "CompanyId", NullValueHandling = NullValueHandling.Ignore )]
        public int? CompanyId { get; set; }

        [JsonProperty( "ShopNumber", NullValueHandling = NullValueHandling.Ignore )]
        public int? ShopNumber { get; set; }

        [JsonProperty( "TicketNumber", NullValueHandling = NullValueHandling.Ignore )]
        public int? TicketNumber { get; set; }

        /// <summary>
        /// DateTimeOffset keeps whatever offset the JSON text carries; nothing here converts it, so
        /// the Utc in the name is not enforced.
        /// </summary>
        [JsonProperty( "EstimateDateUtc", NullValueHandling = NullValueHandling.Ignore )]
        public DateTimeOffset? EstimateDateUtc { get; set; }

        [JsonProperty( "RepairOrderDateUtc", NullValueHandling = NullValueHandling.Ignore )]
        public DateTimeOffset? RepairOrderDateUtc { get; set; }

        [JsonProperty( "RepairOrderStatus", NullValueHandling = NullValueHandling.Ignore )]
        public string RepairOrderStatus { get; set; }

        [JsonProperty( "RepairOrderLocation", NullValueHandling = NullValueHandling.Ignore )]
        public string RepairOrderLocation { get; set; }

        [JsonProperty( "InvoiceNumber", NullValueHandling = NullValueHandling.Ignore )]
        public int? InvoiceNumber { get; set; }

        [JsonProperty( "InvoiceDateUtc", NullValueHandling = NullValueHandling.Ignore )]
        public DateTimeOffset? InvoiceDateUtc { get; set; }

        [JsonProperty( "MarketSource", NullValueHandling = NullValueHandling.Ignore )]
        public string MarketSource { get; set; }

        /// <summary>
        /// MileageIn and MileageOut are separate whole numbers; nothing here checks that MileageOut
        /// is at least MileageIn or ties them to MileageUnitType.
        /// </summary>
        [JsonProperty( "MileageIn", NullValueHandling = NullValueHandling.Ignore )]
        public int? MileageIn { get; set; }

        [JsonProperty( "MileageOut", NullValueHandling = NullValueHandling.Ignore )]
        public int? MileageOut { get; set; }

        /// <summary>
        /// Money amounts are carried as double?, and a subtotal left null is omitted rather than
        /// written as 0, so null and zero reach the JSON differently.
        /// </summary>
        [JsonProperty( "DiscountedPartSubtotal", NullValueHandling = NullValueHandling.Ignore )]
        public double? DiscountedPartSubtotal { get; set; }

        [JsonProperty( "DiscountedLaborSubtotal", NullValueHandling = NullValueHandling.Ignore )]
        public double? DiscountedLaborSubtotal { get; set; }

        [JsonProperty( "OtherChargesSubtotal", NullValueHandling = NullValueHandling.Ignore )]
        public double? OtherChargesSubtotal { get; set; }

        /// <summary>
        /// This is independent of the RoyaltyExempt property on VehicleDto; setting one does not
        /// change the other.
        /// </summary>
        [JsonProperty( "RoyaltyExempt", NullValueHandling = NullValueHandling.Ignore )]
        public bool? RoyaltyExempt { get; set; }

        [JsonProperty( "ShopPartTax", NullValueHandling = NullValueHandling.Ignore )]
        public double? ShopPartTax { get; set; }

        [JsonProperty( "ShopLaborTax", NullValueHandling = NullValueHandling.Ignore )]
        public double? ShopLaborTax { get; set; }

        [JsonProperty( "ShopFee", NullValueHandling = NullValueHandling.Ignore )]
        public double? ShopFee { get; set; }

        [JsonProperty( "Towing", NullValueHandling = NullValueHandling.Ignore )]
        public double? Towing { get; set; }

        [JsonProperty( "Freight", NullValueHandling = NullValueHandling.Ignore )]
        public double? Freight { get; set; }

        [JsonProperty( "Sublet", NullValueHandling = NullValueHandling.Ignore )]
        public double? Sublet { get; set; }

        [JsonProperty( "GiftCertificate", NullValueHandling = NullValueHandling.Ignore )]
        public double? GiftCertificate { get; set; }

        [JsonProperty( "DisposalFee", NullValueHandling = NullValueHandling.Ignore )]
        public double? DisposalFee { get; set; }

        [JsonProperty( "Deposit", NullValueHandling = NullValueHandling.Ignore )]
        public double? Deposit { get; set; }

        [JsonProperty( "SalesTax", NullValueHandling = NullValueHandling.Ignore )]
        public double? SalesTax { get; set; }

        /// <summary>
        /// Total is stored as given and not computed from the subtotals, fees and taxes above, so
        /// changing one of those leaves Total as it was.
        /// </summary>
        [JsonProperty( "Total", NullValueHandling = NullValueHandling.Ignore )]
        public double? Total { get; set; }

        [JsonProperty( "ServiceFee", NullValueHandling = NullValueHandling.Ignore )]
        public double? ServiceFee { get; set; }

        [JsonProperty( "AdvertisingFee", NullValueHandling = NullValueHandling.Ignore )]
        public double? AdvertisingFee { get; set; }

        [JsonProperty( "AdPrepFee", NullValueHandling = NullValueHandling.Ignore )]
        public double? AdPrepFee { get; set; }

        [JsonProperty( "ServiceAdvisorName", NullValueHandling = NullValueHandling.Ignore )]
        public string ServiceAdvisorName { get; set; }

        [JsonProperty( "ServiceAdvisorId", NullValueHandling = NullValueHandling.Ignore )]
        public int? ServiceAdvisorId { get; set; }

        [JsonProperty( "ServiceAdvisorEmployeeNumber", NullValueHandling = NullValueHandling.Ignore )]
        public int? ServiceAdvisorEmployeeNumber { get; set; }

        [JsonProperty( "MileageUnitType", NullValueHandling = NullValueHandling.Ignore )]
        public string MileageUnitType { get; set; }

        [JsonProperty( "EstimatedCompletionDate", NullValueHandling = NullValueHandling.Ignore )]
        public DateTimeOffset? EstimatedCompletionDate { get; set; }

        [JsonProperty( "DefaultTicketLineItemType", NullValueHandling = NullValueHandling.Ignore )]
        public string DefaultTicketLineItemType { get; set; }

        /// <summary>
        /// This flag has three states: true, false, and null, which drops the key entirely, so null
        /// cannot stand in for an explicit false.
        /// </summary>
        [JsonProperty( "Deleted", NullValueHandling = NullValueHandling.Ignore )]
        public bool? Deleted { get; set; }

        [JsonProperty( "Coupons", NullValueHandling = NullValueHandling.Ignore )]
        public double? Coupons { get; set; }

        [JsonProperty( "TicketCouponPartAmount", NullValueHandling = NullValueHandling.Ignore )]
        public double? TicketCouponPartAmount { get; set; }

        /// <summary>
        /// Percent and amount coupon values are separate properties, and nothing in this class
        /// keeps a percent consistent with its amount.
        /// </summary>
        [JsonProperty( "TicketCouponPartPercent", NullValueHandling = NullValueHandling.Ignore )]
        public double? TicketCouponPartPercent { get; set; }

        [JsonProperty( "TicketCouponLaborPercent", NullValueHandling = NullValueHandling.Ignore )]
        public double? TicketCouponLaborPercent { get; set; }

        [JsonProperty( "TicketCouponLaborAmount", NullValueHandling = NullValueHandling.Ignore )]
        public double? TicketCouponLaborAmount { get; set; }

        [JsonProperty( "TicketCouponSubtotal", NullValueHandling = NullValueHandling.Ignore )]
        public double? TicketCouponSubtotal { get; set; }

        /// <summary>
        /// The trailing 2 is part of the JSON key and is mapped exactly as spelled.
        /// </summary>
        [JsonProperty( "TicketCouponLaborSubtotal2", NullValueHandling = NullValueHandling.Ignore )]
        public double? TicketCouponLaborSubtotal2 { get; set; }

        [JsonProperty( "TicketCouponPartSubtotal2", NullValueHandling = NullValueHandling.Ignore )]
        public double? TicketCouponPartSubtotal2 { get; set; }

        [JsonProperty( "LaborCouponSubtotal", NullValueHandling = NullValueHandling.Ignore )]
        public double? LaborCouponSubtotal { get; set; }

        [JsonProperty( "PartCouponSubtotal", NullValueHandling = NullValueHandling.Ignore )]
        public double? PartCouponSubtotal { get; set; }

        /// <summary>
        /// This is a nested object written under its key. A null customer drops the key, and within
        /// a set customer the CustomerDto attributes decide which members appear.
        /// </summary>
        [JsonProperty( "TicketCustomer", NullValueHandling = NullValueHandling.Ignore )]
        public CustomerDto TicketCustomer { get; set; }

        /// <summary>
        /// VehicleDto follows the same rule, so a VehicleDto with no values set serializes as {}
        /// instead of being dropped.
        /// </summary>
        [JsonProperty( "TicketVehicle", NullValueHandling = NullValueHandling.Ignore )]
        public VehicleDto TicketVehicle { get; set; }
        #endregion
    }
    #pragma warning restore CS0612  // 'member' is obsolete
}
