/*
 * Holds an appointment bound to JSON keys by Newtonsoft.Json attributes, where the nullable
 * properties can carry a JSON null and the non-nullable ones cannot.
 */
using Newtonsoft.Json;
using System;

namespace VelsaVel.Data.WebServices.TekMetric.Dtos
{
  public class Appointment
  {
    [JsonProperty("id")]
    public int Id { get; set; }

    [JsonProperty("shopId")]
    public int ShopId { get; set; }

    [JsonProperty("customerId")]
    public int? CustomerId { get; set; }

    [JsonProperty("vehicleId")]
    public int? VehicleId { get; set; }

    /// <summary>
    /// Not nullable, so a missing startTime key leaves DateTime.MinValue instead of null.
    /// </summary>
    [JsonProperty("startTime")]
    public DateTime StartTime { get; set; }

    [JsonProperty("endTime")]
    public DateTime EndTime { get; set; }

    [JsonProperty("description")]
    public string Description { get; set; }

    [JsonProperty("arrived")]
    public bool? Arrived { get; set; }

    [JsonProperty("createdDate")]
    public DateTime CreatedDate { get; set; }

    [JsonProperty("updatedDate")]
    public DateTime? UpdatedDate { get; set; }
  }
}
