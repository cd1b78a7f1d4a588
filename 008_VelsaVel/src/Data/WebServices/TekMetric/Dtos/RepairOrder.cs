using System;
using Newtonsoft.Json;

namespace VelsaVel.Data.WebServices.TekMetric.Dtos
{
  /// <summary>
  /// Repair order as sent by the shop service; customer and vehicle come as ids only. Amounts are
  /// whole cents.
  /// </summary>
  public class RepairOrder
  {
    [JsonProperty("id")]
    public int RepairOrderId { get; set; }

    [JsonProperty("repairOrderNumber")]
    public int RepairOrderNumber { get; set; }

    [JsonProperty("repairOrderStatus")]
    public RepairOrderStatusInfo RepairOrderStatus { get; set; } = null!;

    [JsonProperty("customerId")]
    public int CustomerId { get; set; }

    [JsonProperty("vehicleId")]
    public int VehicleId { get; set; }

    [JsonProperty("milesIn")]
    public decimal? MilesIn { get; set; }

    [JsonProperty("milesOut")]
    public decimal? MilesOut { get; set; }

    [JsonProperty("createdDate")]
    public DateTime? CreatedDate { get; set; }

    [JsonProperty("completedDate")]
    public DateTime? CompletedDate { get; set; }

    [JsonProperty("amountPaid")]
    public long? AmountPaid { get; set; }

    /// <summary>
    /// AmountPaid in currency units rather than cents.
    /// </summary>
    [JsonIgnore]
    public decimal? AmountPaidDec => AmountPaid / 100m;
  }

  /// <summary>
  /// The status object embedded in a repair order, e.g. id 2, name "Work-In-Progress".
  /// </summary>
  public class RepairOrderStatusInfo
  {
    [JsonProperty("id")]
    public int Id { get; set; }

    [JsonProperty("name")]
    public string Name { get; set; } = null!;
  }
}
