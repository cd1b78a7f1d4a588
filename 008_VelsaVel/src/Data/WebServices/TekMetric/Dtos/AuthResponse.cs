using Newtonsoft.Json;

namespace VelsaVel.Data.WebServices.TekMetric.Dtos
{
  /// <summary>
  /// The token endpoint's reply to a client-credentials grant.
  /// </summary>
  public class AuthResponse
  {
    [JsonProperty("access_token")]
    public string AccessToken { get; set; } = null!;
  }
}
