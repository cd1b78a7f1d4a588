using Newtonsoft.Json;

namespace VelsaVel.Data.WebServices.TekMetric.Dtos
{
  /// <summary>
  /// Vehicle as sent by the shop service; only the fields the mapping reads.
  /// </summary>
  public class Vehicle
  {
    [JsonProperty("id")]
    public int VehicleId { get; set; }

    [JsonProperty("year")]
    public int? ModelYear { get; set; }

    [JsonProperty("make")]
    public string? Make { get; set; }

    [JsonProperty("model")]
    public string? Model { get; set; }

    [JsonProperty("vin")]
    public string? Vin { get; set; }

    [JsonProperty("licensePlate")]
    public string? LicensePlate { get; set; }

    [JsonProperty("state")]
    public string? LicensePlateState { get; set; }
  }
}
