using Newtonsoft.Json;

namespace VelsaVel.Data.WebServices.TekMetric.Dtos
{
  /// <summary>
  /// OAuth-style error body: code (see <see cref="AuthErrorCodes"/>), description and scope.
  /// </summary>
  public class ErrorResponse
  {
    [JsonProperty("error")]
    public string ErrorCode { get; set; } = null!;

    [JsonProperty("error_description")]
    public string? ErrorDescription { get; set; }

    [JsonProperty("scope")]
    public string? Scope { get; set; }
  }
}
