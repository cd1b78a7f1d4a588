using Newtonsoft.Json;

namespace VelsaVel.Data.WebServices.TekMetric.Dtos
{
  /// <summary>
  /// Body of a 404 reply; a missing record has type "ERROR".
  /// </summary>
  public class NotFoundResponse
  {
    [JsonProperty("type")]
    public string? Type { get; set; }
  }
}
