/*
 * Holds an address read from or written to JSON by Newtonsoft.Json, each property bound to the
 * JSON key named in its attribute.
 */
using Newtonsoft.Json;

namespace VelsaVel.Data.WebServices.TekMetric.Dtos
{
  public class Address
  {
    /// <summary>
    /// The JSON key "id" binds to AddressId, so serialized output uses "id" rather than the
    /// property name.
    /// </summary>
    [JsonProperty("id")]
    public int AddressId { get; set; }

    [JsonProperty("address1")]
    public string? Line1 { get; set; }

    [JsonProperty("address2")]
    public string? Line2 { get; set; }

    [JsonProperty("city")]
    public string? City { get; set; }

    [JsonProperty("state")]
    public string? State { get; set; }

    [JsonProperty("zip")]
    public string? Zip { get; set; }

    [JsonProperty("streetAddress")]
    public string? StreetAddress { get; set; }

    [JsonProperty("fullAddress")]
    public string? FullAddress { get; set; }
  }
}
