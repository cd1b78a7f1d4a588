using System.Collections.Generic;
using Newtonsoft.Json;

namespace VelsaVel.Data.WebServices.TekMetric.Dtos
{
  /// <summary>
  /// Customer as sent by the shop service; only the fields the mapping reads.
  /// </summary>
  public class Customer
  {
    [JsonProperty("id")]
    public int CustomerId { get; set; }

    [JsonProperty("firstName")]
    public string? FirstName { get; set; }

    [JsonProperty("lastName")]
    public string? LastName { get; set; }

    [JsonProperty("contactFirstName")]
    public string? ContactFirstName { get; set; }

    [JsonProperty("contactLastName")]
    public string? ContactLastName { get; set; }

    [JsonProperty("email")]
    public string? Email { get; set; }

    [JsonProperty("phone")]
    public List<Phone>? Phone { get; set; }
  }
}
