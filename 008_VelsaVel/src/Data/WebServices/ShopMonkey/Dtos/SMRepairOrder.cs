/*
 * Maps a repair order read from the shop service through Newtonsoft.Json, together with its nested
 * customer, vehicle and profitability objects. Fields named in the primary constructors are bound
 * when the object is built. Most of those are read-only afterwards. Every other property is filled
 * afterwards when its JSON key is present, and otherwise keeps its initializer.
 * RepairOrderListParameters goes the other way: it turns filter settings into query key/value
 * pairs. Base pairs come first, then one "where" pair holding a JSON filter on created date,
 * customer and workflow status, then separate number and vehicle pairs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Meldanor.Utility;
using VelsaVel.Data.WebServices.ShopMonkey.Types;

namespace VelsaVel.Data.WebServices.ShopMonkey.Dtos;

/// <summary>
/// The constructor parameters carry the same JSON names as the properties, so Newtonsoft can match
/// each JSON field to its parameter by name. Only Number is null-checked. An order whose "number"
/// is missing or null makes the constructor throw, and no object is produced.
/// </summary>
[method: JsonConstructor]
public sealed class SMRepairOrder(
  [JsonProperty("id")] SMOrderId orderId,
  [JsonProperty("number")] string number,
  [JsonProperty("publicId")] string publicId,
  [JsonProperty("status")] string status,
  [JsonProperty("customerId")] SMCustomerId? customerId,
  [JsonProperty("vehicleId")] SMVehicleId? vehicleId,
  [JsonProperty("companyId")] SMCompanyId companyId,
  [JsonProperty("locationId")] SMLocationId locationId,
  [JsonProperty("workflowStatusId")] SMWorkflowStatusId workflowStatusId,
  [JsonProperty("workflowStatus")] WorkflowStatusRef workflowStatus) : BaseDto
{
  [JsonProperty("id")]
  public SMOrderId OrderId { get; } = orderId;

  [JsonProperty("number")]
  public string Number { get; set; } = number ?? throw new ArgumentNullException(nameof(number));

  [JsonProperty("publicId")]
  public string PublicId { get; } = publicId;

  [JsonProperty("status")]
  public string Status { get; } = status;

  [JsonProperty("customerId")]
  public SMCustomerId? CustomerId { get; } = customerId;

  [JsonProperty("vehicleId")]
  public SMVehicleId? VehicleId { get; } = vehicleId;

  [JsonProperty("companyId")]
  public SMCompanyId CompanyId { get; } = companyId;

  [JsonProperty("locationId")]
  public SMLocationId LocationId { get; } = locationId;

  [JsonProperty("workflowStatusId")]
  public SMWorkflowStatusId WorkflowStatusId { get; set; } = workflowStatusId;

  /// <summary>
  /// Properties outside the constructor keep these initializers when the JSON omits their key, so
  /// null means "not sent".
  /// </summary>
  [JsonProperty("workflowStatusPosition")]
  public long? WorkflowStatusPosition { get; set; } = null;

  [JsonProperty("complaint")]
  public string Complaint { get; set; } = null;

  [JsonProperty("recommendation")]
  public string Recommendation { get; set; } = null;

  [JsonProperty("customer")]
  public SMRepairOrderCustomer Customer { get; set; }

  [JsonProperty("workflowStatus")]
  public WorkflowStatusRef WorkflowStatus { get; set; } = workflowStatus;

  [JsonProperty("vehicle")]
  public SMRepairOrderVehicle Vehicle { get; set; } = null;

  [JsonProperty("meta")]
  public JObject Meta { get; set; } = null;

  [JsonProperty("metadata")]
  public JObject Metadata { get; set; } = null;

  /// <summary>
  /// CreatedDate is not nullable, so an absent value shows up as DateTime.MinValue rather than
  /// null. Check for that value before using it.
  /// </summary>
  [JsonProperty("createdDate")]
  public DateTime CreatedDate { get; set; } = DateTime.MinValue;

  [JsonProperty("updatedDate")]
  public DateTime? UpdatedDate { get; set; } = null;

  [JsonProperty("phoneNumberId")]
  public string PhoneNumberId { get; set; } = null;

  [JsonProperty("emailId")]
  public string EmailId { get; set; } = null;

  [JsonProperty("name")]
  public string Name { get; set; } = null;

  [JsonProperty("generatedName")]
  public string GeneratedName { get; set; } = null;

  [JsonProperty("coalescedName")]
  public string CoalescedName { get; set; } = null;

  [JsonProperty("purchaseOrderNumber")]
  public string PurchaseOrderNumber { get; set; } = null;

  [JsonProperty("generatedVehicleName")]
  public string GeneratedVehicleName { get; set; } = null;

  [JsonProperty("generatedCustomerName")]
  public string GeneratedCustomerName { get; set; } = null;

  [JsonProperty("orderCreatedDate")]
  public DateTime? OrderCreatedDate { get; set; } = null;

  [JsonProperty("archived")]
  public bool Archived { get; set; } = false;

  [JsonProperty("authorized")]
  public bool Authorized { get; set; } = false;

  [JsonProperty("authorizedDate")]
  public DateTime? AuthorizedDate { get; set; } = null;

  [JsonProperty("invoiced")]
  public bool Invoiced { get; set; } = false;

  [JsonProperty("sentToCarfax")]
  public bool SentToCarfax { get; set; } = false;

  [JsonProperty("inspectionStatus")]
  public string InspectionStatus { get; set; } = null;

  [JsonProperty("inspectionCount")]
  public int InspectionCount { get; set; } = 0;

  [JsonProperty("invoicedDate")]
  public DateTime? InvoicedDate { get; set; } = null;

  [JsonProperty("paid")]
  public bool Paid { get; set; } = false;

  /// <summary>
  /// Collections stay null when absent or sent as null, not empty, so callers must null-check
  /// before iterating.
  /// </summary>
  [JsonProperty("appointmentDates")]
  public List<DateTime> AppointmentDates { get; set; } = null;

  [JsonProperty("assignedTechnicianIds")]
  public List<string> AssignedTechnicianIds { get; set; } = null;

  [JsonProperty("messageCount")]
  public int? MessageCount { get; set; } = null;

  [JsonProperty("shopUnreadMessageCount")]
  public int? ShopUnreadMessageCount { get; set; } = null;

  /// <summary>
  /// Money is held as whole cents in a nullable int. The largest value, 2147483647, is 21474836.47
  /// in currency units. Null means the amount was not sent, which is distinct from zero.
  /// </summary>
  [JsonProperty("totalCostCents")]
  public int? TotalCostCents { get; set; } = null;

  [JsonProperty("paidCostCents")]
  public int? PaidCostCents { get; set; } = null;

  [JsonProperty("remainingCostCents")]
  public int? RemainingCostCents { get; set; } = null;

  [JsonProperty("partsCents")]
  public int? PartsCents { get; set; } = null;

  [JsonProperty("tiresCents")]
  public int? TiresCents { get; set; } = null;

  [JsonProperty("laborCents")]
  public int? LaborCents { get; set; } = null;

  [JsonProperty("subcontractsCents")]
  public int? SubcontractsCents { get; set; } = null;

  [JsonProperty("epaCents")]
  public int? EpaCents { get; set; } = null;

  [JsonProperty("discountCents")]
  public int? DiscountCents { get; set; } = null;

  /// <summary>
  /// The discount percent is a whole number here, unlike the cent amounts around it.
  /// </summary>
  [JsonProperty("discountPercent")]
  public int? DiscountPercent { get; set; } = null;

  [JsonProperty("shopSuppliesCents")]
  public int? ShopSuppliesCents { get; set; } = null;

  [JsonProperty("feesCents")]
  public int? FeesCents { get; set; } = null;

  [JsonProperty("taxCents")]
  public int? TaxCents { get; set; } = null;

  [JsonProperty("gstCents")]
  public int? GstCents { get; set; } = null;

  [JsonProperty("pstCents")]
  public int? PstCents { get; set; } = null;

  [JsonProperty("hstCents")]
  public int? HstCents { get; set; } = null;

  [JsonProperty("taxConfigId")]
  public string TaxConfigId { get; set; } = null;

  [JsonProperty("dueDate")]
  public DateTime? DueDate { get; set; } = null;

  [JsonProperty("serviceWriterId")]
  public string ServiceWriterId { get; set; } = null;

  /// <summary>
  /// Mileage values are doubles and may hold fractions.
  /// </summary>
  [JsonProperty("mileageIn")]
  public double? MileageIn { get; set; } = null;

  [JsonProperty("mileageOut")]
  public double? MileageOut { get; set; } = null;

  [JsonProperty("conversationId")]
  public string ConversationId { get; set; } = null;

  [JsonProperty("completedDate")]
  public DateTime? CompletedDate { get; set; } = null;

  [JsonProperty("deleted")]
  public bool Deleted { get; set; } = false;

  [JsonProperty("deletedUserId")]
  public string DeletedUserId { get; set; } = null;

  [JsonProperty("deletedDate")]
  public DateTime? DeletedDate { get; set; } = null;

  [JsonProperty("deletedReason")]
  public string DeletedReason { get; set; } = null;

  [JsonProperty("readOnly")]
  public bool ReadOnly { get; set; } = false;

  [JsonProperty("readOnlyReason")]
  public string ReadOnlyReason { get; set; } = null;

  [JsonProperty("deferredServiceCount")]
  public int DeferredServiceCount { get; set; } = 0;

  [JsonProperty("statementId")]
  public string StatementId { get; set; } = null;

  /// <summary>
  /// Profitability is only filled when the response includes a "profitability" object.
  /// </summary>
  [JsonProperty("profitability")]
  public Profitability Profitability { get; set; } = null;

  [JsonProperty("appointments")]
  public List<Appointment> Appointments { get; set; } = null;

  [JsonProperty("inspections")]
  public List<Inspection> Inspections { get; set; } = null;

  [JsonProperty("authorizations")]
  public List<Authorization> Authorizations { get; set; } = null;

  [JsonProperty("services")]
  public List<Service> Services { get; set; } = null;

}

/// <summary>
/// Customer summary embedded in an order. All four fields are bound through the constructor and are
/// read-only.
/// </summary>
[method: JsonConstructor]
public sealed class SMRepairOrderCustomer(
  [JsonProperty("id")] SMCustomerId? customerId,
  [JsonProperty("firstName")] string firstName,
  [JsonProperty("lastName")] string lastName,
  [JsonProperty("companyName")] string companyName) : BaseDto
{
  [JsonProperty("id")]
  public SMCustomerId? CustomerId { get; } = customerId;

  [JsonProperty("firstName")]
  public string FirstName { get; } = firstName;

  [JsonProperty("lastName")]
  public string LastName { get; } = lastName;

  [JsonProperty("companyName")]
  public string CompanyName { get; } = companyName;

}

/// <summary>
/// This class has no JsonConstructor attribute. Its single public constructor is still the only way
/// to build it. Unlike the other fields, VehicleId can be set afterwards.
/// </summary>
public sealed class SMRepairOrderVehicle(
  [JsonProperty("id")] SMVehicleId? vehicleId,
  [JsonProperty("type")] string vehicleType,
  [JsonProperty("vin")] string vin,
  [JsonProperty("licensePlate")] string licensePlate,
  [JsonProperty("licensePlateState")] string licensePlateState,
  [JsonProperty("licensePlateCountry")] string licensePlateCountry) : BaseDto
{
  [JsonProperty("id")]
  public SMVehicleId? VehicleId { get; set; } = vehicleId;  

  [JsonProperty("type")]
  public string VehicleType { get; } = vehicleType;  

  [JsonProperty("vin")]
  public string Vin { get; } = vin;  

  [JsonProperty("licensePlate")]
  public string LicensePlate { get; } = licensePlate;

  [JsonProperty("licensePlateState")]
  public string LicensePlateState { get; } = licensePlateState;

  [JsonProperty("licensePlateCountry")]
  public string LicensePlateCountry { get; } = licensePlateCountry;

}

#region Profitability

/// <summary>
/// Its totals are non-nullable ints that default to 0, so a missing total cannot be told apart from
/// a real zero. Percentages are whole numbers.
/// </summary>
public class Profitability : BaseDto
{
  [JsonProperty("parts")]
  public Part Parts { get; set; } = null;

  [JsonProperty("labor")]
  public Labor Labor { get; set; } = null;

  [JsonProperty("subcontracts")]
  public Subcontract Subcontracts { get; set; } = null;

  [JsonProperty("tires")]
  public Tire Tires { get; set; } = null;

  [JsonProperty("totalProfitPercent")]
  public int TotalProfitPercent { get; set; } = 0;

  [JsonProperty("totalProfitCents")]
  public int TotalProfitCents { get; set; } = 0;

  [JsonProperty("totalRetailCents")]
  public int TotalRetailCents { get; set; } = 0;

  [JsonProperty("totalWholesaleCents")]
  public int TotalWholesaleCents { get; set; } = 0;

  [JsonProperty("totalDiscountCents")]
  public int TotalDiscountCents { get; set; } = 0;

  [JsonProperty("totalDiscountPercent")]
  public int TotalDiscountPercent { get; set; } = 0;

}

#endregion

/// <summary>
/// Holds the filters for listing repair orders and flattens them into query pairs through
/// Enumerate.
/// </summary>
public sealed class RepairOrderListParameters : CommonListParameters<RepairOrderOrderBy>
{
  /// <summary>
  /// Being a set, each workflow status id is sent at most once. The collection is get-only, so
  /// callers add to it rather than replace it.
  /// </summary>
  public HashSet<SMWorkflowStatusId> Status { get; } = new HashSet<SMWorkflowStatusId>();

  public DateTimeOffset? StartDate { get; set; } = null;
  public DateTimeOffset? EndDate { get; set; } = null;

  public string Number { get; set; } = null;
  public SMCustomerId? CustomerId { get; set; } = null;
  public SMVehicleId? VehicleId { get; set; } = null;

  /// <summary>
  /// This is a lazy iterator: the properties are read when the sequence is enumerated, not when
  /// Enumerate is called. Base pairs are always yielded before the ones added here.
  /// </summary>
  public override IEnumerable<KeyValuePair<string, string>> Enumerate()
  {
    foreach (var parm in base.Enumerate())
      yield return parm;

    // The "where" pair is built only when at least one of these filters is set.
    if (StartDate.HasValue || EndDate.HasValue || Status.Count > 0 || CustomerType is not null || CustomerId.HasValue)
    {
      var jo = CreateWhereJson();
      // The JSON object is written through string interpolation, which uses JObject.ToString, so
      // the value is the object's full JSON text.
      yield return new KeyValuePair<string, string>("where", $"{jo}");
    }

    if (Number.IsSet())
      yield return new KeyValuePair<string, string>("number", Number);
    
    // The vehicle filter is sent as its own "VehicleId" pair, outside the where object. The
    // explicit string cast turns the id into text.
    if (VehicleId.HasValue)
      yield return new KeyValuePair<string, string>("VehicleId", (string)VehicleId.Value);
  }

  /// <summary>
  /// Builds the filter object one key at a time. For example, a StartDate and statuses a and b give
  /// {"createdDate":{"period":"custom","gte":&lt;start&gt;},"workflowStatusId":[a,b]}. With no
  /// filters set it returns an empty object.
  /// </summary>
  private JObject CreateWhereJson()
  {
    var o = new JObject();
    if (StartDate.HasValue || EndDate.HasValue)
    {
      var jo = new JObject();
      // "period" is set to "custom" whenever either bound exists. A one-sided range carries only
      // "gte" or only "lte".
      jo["period"] = "custom";
      if (StartDate.HasValue)
        jo["gte"] = StartDate.Value.FmtInv(DateFormat);

      if (EndDate.HasValue)
        jo["lte"] = EndDate.Value.FmtInv(DateFormat);

      o["createdDate"] = jo;
    }

    if (CustomerId.HasValue)
      o["customerId"] = CustomerId.Value.Value;

    if (Status.Count > 0)
    {
      var ja = new JArray();
      // HashSet has no defined iteration order, so the order of ids in this array is not
      // guaranteed.
      ja.AddRange(Status.Select(wfId => new JValue(wfId.Value)));
      o["workflowStatusId"] = ja;
    }

    return o;
  }
}
