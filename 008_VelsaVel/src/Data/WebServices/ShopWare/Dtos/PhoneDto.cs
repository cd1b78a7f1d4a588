using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;
using JsonPropertyAttribute = Newtonsoft.Json.JsonPropertyAttribute;

namespace VelsaVel.Data.WebServices.ShopWare.Dtos {
  /// <summary>
  /// Immutable phone entry read from the service JSON; all three fields may arrive missing, leaving
  /// strings null and Preferred null rather than false.
  /// </summary>
  public class PhoneDto {
    /// <param name="number">The phone number</param>
    [JsonConstructor]
    public PhoneDto([JsonProperty("number")] string number,
      [JsonProperty("label")] string label,
      [JsonProperty("preferred")] bool? preferred) {
      Number = number;
      Label = label;
      Preferred = preferred;
    }

    /// <summary>
    /// The phone number
    /// </summary>
    [JsonProperty("number")]
    public string Number { get; }

    /// <summary>
    /// The phone label (home, work, etc.)
    /// </summary>
    [JsonProperty("label")]
    public string Label { get; }

    /// <summary>
    /// Whether or not the phone number is preferred
    /// </summary>
    [JsonProperty("preferred")]
    public bool? Preferred { get; }
  }
}
