using System;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;
using JsonPropertyAttribute = Newtonsoft.Json.JsonPropertyAttribute;

namespace VelsaVel.Data.WebServices.ShopWare.Dtos {
  /// <summary>
  /// One part line on a service; money is held in whole cents as int, so 12.34 in currency arrives
  /// as 1234.
  /// </summary>
  public class PartDto {
    /// <summary>
    /// QuotedPriceCents is the selling price and CostCents what the shop paid, so margin per unit
    /// is their difference, e.g. 5000 - 3200 = 1800 cents.
    /// </summary>
    [JsonConstructor]
    public PartDto([JsonProperty("id")] int id,
      [JsonProperty("created_at")] DateTime createdAt,
      [JsonProperty("updated_at")] DateTime updatedAt,
      [JsonProperty("brand")] string brand,
      [JsonProperty("description")] string description,
      [JsonProperty("number")] string number,
      [JsonProperty("quoted_price_cents")] int? quotedPriceCents,
      [JsonProperty("cost_cents")] int? costCents,
      [JsonProperty("part_inventory_id")] int? partInventoryId,
      [JsonProperty("taxable")] bool? taxable,
      [JsonProperty("quantity")] decimal? quantity) {
      Id = id;
      CreatedAt = createdAt;
      UpdatedAt = updatedAt;
      Brand = brand;
      Description = description;
      Number = number;
      QuotedPriceCents = quotedPriceCents;
      CostCents = costCents;
      PartInventoryId = partInventoryId;
      Taxable = taxable;
      Quantity = quantity;
    }

    /// <summary>
    /// The part id
    /// </summary>
    [JsonProperty("id")]
    public int Id { get; }

    /// <summary>
    /// The date the part was created at
    /// </summary>
    [JsonProperty("created_at")]
    public DateTime CreatedAt { get; }

    /// <summary>
    /// The date the part was last updated at
    /// </summary>
    [JsonProperty("updated_at")]
    public DateTime UpdatedAt { get; }

    /// <summary>
    /// The brand of the part
    /// </summary>
    [JsonProperty("brand")]
    public string Brand { get; }

    /// <summary>
    /// The description of the part
    /// </summary>
    [JsonProperty("description")]
    public string Description { get; }

    /// <summary>
    /// The part number
    /// </summary>
    [JsonProperty("number")]
    public string Number { get; }

    /// <summary>
    /// The cost in cents of the part when sold
    /// </summary>
    [JsonProperty("quoted_price_cents")]
    public int? QuotedPriceCents { get; }

    /// <summary>
    /// The cost in cents that the shop paid for the part
    /// </summary>
    [JsonProperty("cost_cents")]
    public int? CostCents { get; }

    /// <summary>
    /// The id of the inventory part this part was ordered from
    /// </summary>
    [JsonProperty("part_inventory_id")]
    public int? PartInventoryId { get; }

    /// <summary>
    /// Whether or not the part is taxable
    /// </summary>
    [JsonProperty("taxable")]
    public bool? Taxable { get; }

    /// <summary>
    /// How much of the part was used
    /// </summary>
    [JsonProperty("quantity")]
    public decimal? Quantity { get; }
  }
}
