using System;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;
using JsonPropertyAttribute = Newtonsoft.Json.JsonPropertyAttribute;

namespace VelsaVel.Data.WebServices.ShopWare.Dtos {
  /// <summary>
  /// One hazardous material fee line on a service; FeeCents is in whole cents and Quantity may be
  /// fractional.
  /// </summary>
  public class HazmatDto {
    /// <summary>
    /// Every amount here is nullable, so a missing fee stays null and is not the same as a zero
    /// fee.
    /// </summary>
    [JsonConstructor]
    public HazmatDto([JsonProperty("id")] int id,
      [JsonProperty("created_at")] DateTime createdAt,
      [JsonProperty("updated_at")] DateTime updatedAt,
      [JsonProperty("name")] string name,
      [JsonProperty("fee_cents")] int? feeCents,
      [JsonProperty("taxable")] bool? taxable,
      [JsonProperty("quantity")] decimal? quantity) {
      Id = id;
      CreatedAt = createdAt;
      UpdatedAt = updatedAt;
      Name = name;
      FeeCents = feeCents;
      Taxable = taxable;
      Quantity = quantity;
    }

    /// <summary>
    /// The hazmat id
    /// </summary>
    [JsonProperty("id")]
    public int Id { get; }

    /// <summary>
    /// The date the hazmat was created at
    /// </summary>
    [JsonProperty("created_at")]
    public DateTime CreatedAt { get; }

    /// <summary>
    /// The date the hazmat was last updated at
    /// </summary>
    [JsonProperty("updated_at")]
    public DateTime UpdatedAt { get; }

    /// <summary>
    /// The hazmat name
    /// </summary>
    [JsonProperty("name")]
    public string Name { get; }

    /// <summary>
    /// The hazmat fee in cents
    /// </summary>
    [JsonProperty("fee_cents")]
    public int? FeeCents { get; }

    /// <summary>
    /// whether or not the hazmat is taxable
    /// </summary>
    [JsonProperty("taxable")]
    public bool? Taxable { get; }

    /// <summary>
    /// The quantity of the hazmat item that was used
    /// </summary>
    [JsonProperty("quantity")]
    public decimal? Quantity { get; }
  }
}
