using Newtonsoft.Json;

namespace VelsaVel.Data.WebServices.TekMetric.Dtos
{
  /// <summary>
  /// One of a customer's phone numbers; type is the service's label, such as "Mobile".
  /// </summary>
  public class Phone
  {
    [JsonProperty("number")]
    public string? Number { get; set; }

    [JsonProperty("type")]
    public string? Type { get; set; }
  }
}
