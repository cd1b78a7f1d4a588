/*
 * A shop as the service sends it: numeric id and name.
 */
using Newtonsoft.Json;

namespace VelsaVel.Data.WebServices.TekMetric.Dtos
{
  public class Shop
  {
    [JsonProperty("id")]
    public int ShopId { get; set; }

    [JsonProperty("name")]
    public string Name { get; set; } = null!;
  }
}
