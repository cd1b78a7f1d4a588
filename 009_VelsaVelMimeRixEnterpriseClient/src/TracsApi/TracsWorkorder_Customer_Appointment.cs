/*
 * Models the JSON bodies that NteClient's tracsApi requests deserialize with Newtonsoft.Json. A
 * work order carries a vehicle summary, line items and sub-estimates, each sub-estimate carries
 * discount details, and a customer carries addresses. Members are matched by name,
 * case-insensitively. A missing member leaves the type's default, while a JSON null is accepted
 * only for nullable or reference types and fails deserialization for plain int, bool, decimal and
 * DateTime. The three read-only properties, IsActive, Markup and MarkupPercent, are computed from
 * other fields and have no setter, so matching JSON members are ignored when reading.
 */
using System;
using System.Collections.Generic;

namespace VelsaVel.MimeRixEnterpriseClient.TracsApi
{
    /// <summary>
    /// One work order as returned by GetTracsWorkOrdersAsync; nested objects and lists come from
    /// the same JSON body, and a list member absent from it stays null rather than empty.
    /// </summary>
    public class TracsWorkOrder
    {
        public string AdSource { get; set; }
        /// <summary>
        /// Nullable, so a JSON null is allowed here; AppointmentId and ArAccountId below need a
        /// number and read 0 when the member is missing.
        /// </summary>
        public int? AdSourceId { get; set; }
        public int AppointmentId { get; set; }
        public int ArAccountId { get; set; }
        public string ArrivedBy { get; set; }
        /// <summary>
        /// The nullable DateTime members of this class hold null when no value is sent.
        /// </summary>
        public DateTime? ArrivedOn { get; set; }
        public int? Author { get; set; }
        public string AuthorWorkstation { get; set; }
        public string BayName { get; set; }
        public DateTime? CanceledOn { get; set; }
        public DateTime? CompletedOn { get; set; }
        public string ContactName { get; set; }
        public string ContactPhone { get; set; }
        /// <summary>
        /// CreatedOn is the only non-nullable timestamp in this class; a missing member reads
        /// DateTime.MinValue and a JSON null fails deserialization.
        /// </summary>
        public DateTime CreatedOn { get; set; }
        public int CustomerId { get; set; }
        public string CustomerName { get; set; }
        public string CustomerPoReference { get; set; }
        /// <summary>
        /// Null when the member is null or missing, so check it before reading Make or Year.
        /// </summary>
        public TracsCustomerVehicleInfo CustomerVehicleInfo { get; set; }
        public bool? CustomerWaiting { get; set; }
        /// <summary>
        /// Nullable decimal, so null and 0 stay distinct values.
        /// </summary>
        public decimal? EstimatedDuration { get; set; }
        public int EstimateDisclaimerId { get; set; }
        /// <summary>
        /// The bool flags in the Estimate, Invoice, JobTicket, RepairOrder and OtherPrintOptions
        /// groups each read false when missing and reject a JSON null.
        /// </summary>
        public bool EstimatePrintOptionsGroupItemsByType { get; set; }
        public bool EstimatePrintOptionsPrintDealerHeaderText { get; set; }
        public bool EstimatePrintOptionsPrintDiscounts { get; set; }
        public bool EstimatePrintOptionsPrintMessageOfTheDay { get; set; }
        public bool EstimatePrintOptionsPrintPartNumbersItem { get; set; }
        public bool EstimatePrintOptionsPrintPromisedTime { get; set; }
        public bool EstimatePrintOptionsPrintQuantity { get; set; }
        public bool EstimatePrintOptionsPrintTimeBeingPrinting { get; set; }
        public bool EstimatePrintOptionsPrintToFitWindowEnvelope { get; set; }
        public string FixType { get; set; }
        public int InvoiceDisclaimerId { get; set; }
        public DateTime? InvoicedOn { get; set; }
        public bool InvoicePrintOptionsAaaPrintCustIdOnInvoice { get; set; }
        public bool InvoicePrintOptionsGroupItemsByType { get; set; }
        public bool InvoicePrintOptionsPrintApprovals { get; set; }
        public bool InvoicePrintOptionsPrintDealerHeaderText { get; set; }
        public bool InvoicePrintOptionsPrintDiscounts { get; set; }
        public bool InvoicePrintOptionsPrintMessageOfTheDay { get; set; }
        public bool InvoicePrintOptionsPrintPartNumbersItem { get; set; }
        public bool InvoicePrintOptionsPrintQuantity { get; set; }
        public bool InvoicePrintOptionsPrintTimeBeingPrinting { get; set; }
        public bool InvoicePrintOptionsPrintToFitWindowEnvelope { get; set; }
        /// <summary>
        /// No setter, so the value always follows Status even if the JSON carries an IsActive
        /// member.
        /// </summary>
        public bool IsActive
        {
            get
            {
                // The string comparisons are ordinal and case-sensitive: Open gives true, Invoice
                // or Canceled gives false, null or empty gives false, and lowercase invoice gives
                // true.
                return !string.IsNullOrEmpty(Status) &&
                             Status != "Invoice" && Status != "Canceled";
            }
        }
        public bool IsChargeShopSupplies { get; set; }
        public bool IsPosted { get; set; }
        public string JobTicketNotes { get; set; }
        public bool JobTicketPrintOptionsPrintCustomerInfo { get; set; }
        public bool JobTicketPrintOptionsPrintMessageOfTheDay { get; set; }
        public bool JobTicketPrintOptionsPrintNoteItems { get; set; }
        public bool JobTicketPrintOptionsPrintPartNumbersItem { get; set; }
        public bool JobTicketPrintOptionsPrintPrices { get; set; }
        public bool JobTicketPrintOptionsPrintQuantityBilledHours { get; set; }
        public bool JobTicketPrintOptionsPrintRecommededServices { get; set; }
        public bool JobTicketPrintOptionsPrintTimeBeingPrinting { get; set; }
        public bool JobTicketPrintOptionsSkipLinesForLetterhead { get; set; }
        public string KeyTag { get; set; }
        /// <summary>
        /// May be null when the member is missing; each item carries its own WorkOrderId, which is
        /// not checked against this order's WorkOrderId.
        /// </summary>
        public List<TracsWoLineItem> LineItems { get; set; }
        /// <summary>
        /// Held apart from the SubEstimates list; this class does nothing to relate the two.
        /// </summary>
        public TracsSubEstimate MainSubEstimate { get; set; }
        public string Note { get; set; }
        /// <summary>
        /// Odometer readings are double, unlike the decimal amounts elsewhere in these classes.
        /// </summary>
        public double OdometerIn { get; set; }
        public double OdometerOut { get; set; }
        public int OldROID { get; set; }
        public DateTime? OriginalPrintDate { get; set; }
        public int OtherPrintOptionsDisclaimerFontSize { get; set; }
        public int OtherPrintOptionsLinesToSkip { get; set; }
        public bool OtherPrintOptionsPrintWorkOrderNumber { get; set; }
        public bool OtherPrintOptionsSetDisclaimerFontSize { get; set; }
        public bool Paid { get; set; }
        public string PaidNote { get; set; }
        public int? PricingProfileId { get; set; }
        public string PricingProfileName { get; set; }
        public string PrimaryFailure { get; set; }
        public string ProfitCenter { get; set; }
        public DateTime? PromisedOn { get; set; }
        public bool ReadyEmailSent { get; set; }
        public int RepairOrderDisclaimerId { get; set; }
        public bool RepairOrderPrintOptionsGroupItemsByType { get; set; }
        public bool RepairOrderPrintOptionsPrintApprovals { get; set; }
        public bool RepairOrderPrintOptionsPrintDealerHeaderText { get; set; }
        public bool RepairOrderPrintOptionsPrintDiscounts { get; set; }
        public bool RepairOrderPrintOptionsPrintMessageOfTheDay { get; set; }
        public bool RepairOrderPrintOptionsPrintPartNumbersItem { get; set; }
        public bool RepairOrderPrintOptionsPrintQuantity { get; set; }
        public bool RepairOrderPrintOptionsPrintTimeBeingPrinting { get; set; }
        public bool RepairOrderPrintOptionsPrintToFitWindowEnvelope { get; set; }
        public bool? ReturnParts { get; set; }
        public int SalesAccountId { get; set; }
        public DateTime? ScheduledOn { get; set; }
        public string SecondaryFailure { get; set; }
        public int? ServiceWriterId { get; set; }
        public string ShopCode { get; set; }
        public int ShopId { get; set; }
        public int ShopSuppliesAccountId { get; set; }
        public int ShopWorkOrderNumber { get; set; }
        public bool ShowActualHoursOnSummaryScreen { get; set; }
        /// <summary>
        /// The only input to IsActive; no set of allowed values is enforced here.
        /// </summary>
        public string Status { get; set; }
        public List<TracsSubEstimate> SubEstimates { get; set; }
        public bool SupplyChargeOverriden { get; set; }
        public int TaxId { get; set; }
        public string Tech { get; set; }
        public int? TechId { get; set; }
        public bool UseActualHrs { get; set; }
        public int VehicleId { get; set; }
        public string VehicleName { get; set; }
        public bool WaitingOnApproval { get; set; }
        public bool WaitingOnParts { get; set; }
        public bool WaitingOnSublet { get; set; }
        public int WoNumber { get; set; }
        public bool WorkComplete { get; set; }
        public int WorkOrderId { get; set; }
        public string WorkOrderReference { get; set; }
    }

    /// <summary>
    /// Year is a plain int, so a missing year reads 0 and a JSON null fails deserialization.
    /// </summary>
    public class TracsCustomerVehicleInfo
    {
        public string CustomerName { get; set; }
        public string Make { get; set; }
        public string Model { get; set; }
        public string VehicleDescription { get; set; }
        public int Year { get; set; }
    }

    /// <summary>
    /// One line of a work order. Only Markup and MarkupPercent are computed; every other member is
    /// kept as sent, so no total here is checked against Qty, UnitPrice or Discount.
    /// </summary>
    public class TracsWoLineItem
    {
        public decimal ActualHrs { get; set; }
        public string AltPartNumber { get; set; }
        public string AssetAccount { get; set; }
        public string Basis { get; set; }
        public decimal BasisPct { get; set; }
        public decimal Billedhrs { get; set; }
        public bool CalcSupplies { get; set; }
        public string Category { get; set; }
        public string Condition { get; set; }
        public decimal Cost { get; set; }
        public string CostAccount { get; set; }
        public bool CostOverride { get; set; }
        public string Description { get; set; }
        public decimal Discount { get; set; }
        public string DisplayItem { get; set; }
        public decimal FixedPrice { get; set; }
        public int Id { get; set; }
        public int IndentLevel { get; set; }
        public string InitalPricingBasis { get; set; }
        public decimal InitalPricingPercent { get; set; }
        public decimal InitalPricingValue { get; set; }
        public bool IsStocked { get; set; }
        public bool IsTaxed { get; set; }
        public string ItemCode { get; set; }
        public decimal ItemCost { get; set; }
        public string ItemFormat { get; set; }
        public int ItemId { get; set; }
        public decimal ItemList { get; set; }
        public string ItemType { get; set; }
        public decimal List { get; set; }
        public bool ListOverride { get; set; }
        /// <summary>
        /// Unrounded difference: Total 150 and TotalCost 100 give 50, and Total 80 with TotalCost
        /// 100 gives -20.
        /// </summary>
        public decimal Markup
        {
            get { return this.Total - this.TotalCost; }
        }
        /// <summary>
        /// Markup as a percentage of cost: Total 150 and TotalCost 100 give 50 / 100 * 100 = 50.
        /// </summary>
        public decimal MarkupPercent
        {
            get
            {
                decimal result = 0;
                // A TotalCost of 0 or below leaves the result at 0, which also keeps decimal
                // division from throwing DivideByZeroException on a zero cost.
                if (TotalCost > 0)
                {
                    // Divides before multiplying, so any rounding of the decimal quotient is
                    // scaled up by 100.
                    result = Markup / TotalCost * 100;
                }
                return result;
            }
        }
        public string Mfg { get; set; }
        public bool Mitchell { get; set; }
        public string Note { get; set; }
        /// <summary>
        /// Nullable, so a JSON null is valid here, while Id, ItemId and the other plain int members
        /// need a number.
        /// </summary>
        public int? ParentId { get; set; }
        public bool PriceOverride { get; set; }
        public decimal PriceWithOutDiscount { get; set; }
        public int PricingMatrixId { get; set; }
        public string PricingRuleDesc { get; set; }
        public decimal PrintTotal { get; set; }
        public decimal ProfitPercent { get; set; }
        public decimal Qty { get; set; }
        public int RateId { get; set; }
        public string RateName { get; set; }
        public decimal RetailPrice { get; set; }
        public decimal SalePrice { get; set; }
        public string SalesAccount { get; set; }
        public int SelectedPricingBasesId { get; set; }
        public int SequenceNumber { get; set; }
        public string SubEstimateName { get; set; }
        public string TamsMessage { get; set; }
        public decimal TaxAmount { get; set; }
        public string Tech { get; set; }
        public string TireSize { get; set; }
        public decimal Total { get; set; }
        public decimal TotalCost { get; set; }
        public decimal UnitPrice { get; set; }
        public string Uom { get; set; }
        public string Vendor { get; set; }
        public int VendorId { get; set; }
        public decimal WODiscount { get; set; }
        public int WorkOrderId { get; set; }
    }

    /// <summary>
    /// Taxes, taxable amounts, discounts and totals are kept per category as sent; nothing here
    /// recomputes SubTotal or Total from them.
    /// </summary>
    public class TracsSubEstimate
    {
        public bool Retotal { get; set; }
        public decimal ChargeTax { get; set; }
        public decimal ChargeTaxable { get; set; }
        public decimal ChargeTotal { get; set; }
        /// <summary>
        /// Null when missing; its own SubEstimateId and WorkOrderId are not checked against this
        /// object's Id and WorkOrderId.
        /// </summary>
        public TracsSubEstimateDiscount DiscountDetails { get; set; }
        public int Id { get; set; }
        public bool JobPrintCustomerInfo { get; set; }
        public bool JobPrintNotes { get; set; }
        public bool JobPrintPrices { get; set; }
        public decimal LaborsDiscount { get; set; }
        public decimal LaborTax { get; set; }
        public decimal LaborTaxable { get; set; }
        public decimal LaborTotal { get; set; }
        public string Name { get; set; }
        public decimal PartsDiscount { get; set; }
        public decimal PartTax { get; set; }
        public decimal PartTaxable { get; set; }
        public decimal PartTotal { get; set; }
        public int ShopId { get; set; }
        public bool ShowActualHoursOnSummaryScreen { get; set; }
        public decimal SubletsDiscount { get; set; }
        public decimal SubletTax { get; set; }
        public decimal SubletTaxable { get; set; }
        public decimal SubletTotal { get; set; }
        public decimal SubTotal { get; set; }
        public decimal SuppliesChargeTax { get; set; }
        public bool SupplyChargeOverriden { get; set; }
        public decimal SupplyChargeTaxable { get; set; }
        public decimal SupplyChargeTotal { get; set; }
        /// <summary>
        /// A string, unlike the decimal tax members, so it is kept as sent and never parsed.
        /// </summary>
        public string TaxTotalDisplay { get; set; }
        public decimal TiresDiscount { get; set; }
        public decimal TiresTax { get; set; }
        public decimal TiresTaxable { get; set; }
        public decimal TiresTotal { get; set; }
        public decimal Total { get; set; }
        public decimal TotalDiscount { get; set; }
        public decimal TotalTax { get; set; }
        public decimal TotalTaxable { get; set; }
        public decimal WheelsDiscount { get; set; }
        public decimal WheelsTax { get; set; }
        public decimal WheelsTaxable { get; set; }
        public decimal WheelsTotal { get; set; }
        public int WorkOrderId { get; set; }
    }

    /// <summary>
    /// For each category it holds an Is...Discount flag, an Is...ByAmount flag, an Amount and a
    /// Percentage side by side; this class applies none of them.
    /// </summary>
    public class TracsSubEstimateDiscount
    {
        public bool IsLaborByAmount { get; set; }
        public bool IsLaborDiscount { get; set; }
        public bool IsPartByAmount { get; set; }
        public bool IsPartDiscount { get; set; }
        public bool IsSubletByAmount { get; set; }
        public bool IsSubletDiscount { get; set; }
        public bool IsTireByAmount { get; set; }
        public bool IsTireDiscount { get; set; }
        public bool IsTotalByAmount { get; set; }
        public bool IsTotalDiscount { get; set; }
        public bool IsWheelByAmount { get; set; }
        public bool IsWheelDiscount { get; set; }
        public decimal LaborAmount { get; set; }
        public decimal LaborPercentage { get; set; }
        public decimal PartAmount { get; set; }
        public decimal PartPercentage { get; set; }
        public int ShopId { get; set; }
        public int SubEstimateId { get; set; }
        public decimal SubletAmount { get; set; }
        public decimal SubletPercentage { get; set; }
        public decimal TireAmount { get; set; }
        public decimal TirePercentage { get; set; }
        public decimal TotalAmount { get; set; }
        public decimal TotalPercentage { get; set; }
        public decimal WheelAmount { get; set; }
        public decimal WheelPercentage { get; set; }
        public int WorkOrderId { get; set; }
    }

    /// <summary>
    /// Represents a MIMERIX customer.
    /// </summary>
    public class TracsCustomer
    {
        public string AaaId { get; set; }
        /// <summary>
        /// Address and BillingAddress are separate objects, and either may be null; the
        /// CustomerAddress string is not derived from them.
        /// </summary>
        public TracsAddress Address { get; set; }
        public TracsAddress BillingAddress { get; set; }
        public string CompanyName { get; set; }
        /// <summary>
        /// Nullable like the other customer dates, so an absent date reads null rather than
        /// DateTime.MinValue.
        /// </summary>
        public DateTime? CreationDate { get; set; }
        public string CustomerAddress { get; set; }
        public int CustomerId { get; set; }
        public string CustomerName { get; set; }
        public string CustType { get; set; }
        /// <summary>
        /// Declared as IList, which Newtonsoft fills with a List when the member is present; it
        /// stays null when the member is missing.
        /// </summary>
        public IList<TracsEmailInfo> Emails { get; set; }
        public string FirstName { get; set; }
        public int GroupId { get; set; }
        /// <summary>
        /// Kept as sent, unlike TracsWorkOrder.IsActive, which is computed.
        /// </summary>
        public bool IsCustomerActive { get; set; }
        public bool IsCustomerOKToEmail { get; set; }
        public string LastName { get; set; }
        public DateTime? LastReminderDate { get; set; }
        public DateTime? LastServicedDate { get; set; }
        public DateTime? LastThankYouDate { get; set; }
        public DateTime? MembershipExpirationDate { get; set; }
        public string MembershipNumber { get; set; }
        public string Notes { get; set; }
        public string PhoneDescription { get; set; }
        /// <summary>
        /// Kept apart from the Phones list, just as PrimaryEmail is kept apart from Emails; nothing
        /// here keeps them in step.
        /// </summary>
        public string PhoneNumber { get; set; }
        public IList<TracsPhoneInfo> Phones { get; set; }
        public string PrimaryEmail { get; set; }
        public int ShopId { get; set; }
        public string Title { get; set; }
        public int TransactionsCount { get; set; }
    }

    /// <summary>
    /// Used for both Address and BillingAddress of a customer; every member but AddressId is a
    /// string, so a null in the JSON is accepted for each.
    /// </summary>
    public class TracsAddress
    {
        public int AddressId { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Street { get; set; }
        public string Street2 { get; set; }
        public string ZipCode { get; set; }
    }
}
