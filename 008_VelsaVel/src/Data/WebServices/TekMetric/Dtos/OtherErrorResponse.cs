using Newtonsoft.Json;

namespace VelsaVel.Data.WebServices.TekMetric.Dtos
{
  /// <summary>
  /// Generic error body, recognised by its "timestamp" and "message" properties.
  /// </summary>
  public class OtherErrorResponse
  {
    [JsonProperty("status")]
    public int Status { get; set; }

    [JsonProperty("error")]
    public string? Error { get; set; }

    [JsonProperty("message")]
    public string? Message { get; set; }

    [JsonProperty("path")]
    public string? Path { get; set; }
  }
}
