using System;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;
using JsonPropertyAttribute = Newtonsoft.Json.JsonPropertyAttribute;

namespace VelsaVel.Data.WebServices.ShopWare.Dtos {
  /// <summary>
  /// One sublet line, work sent to an outside provider; PriceCents is what is charged and CostCents
  /// what the shop paid, both in whole cents.
  /// </summary>
  public class SubletDto {
    /// <summary>
    /// InvoiceDate is nullable, unlike CreatedAt and UpdatedAt, so a sublet without an invoice
    /// keeps it null instead of DateTime.MinValue.
    /// </summary>
    [JsonConstructor]
    public SubletDto([JsonProperty("id")] int id,
      [JsonProperty("created_at")] DateTime createdAt,
      [JsonProperty("updated_at")] DateTime updatedAt,
      [JsonProperty("name")] string name,
      [JsonProperty("price_cents")] int? priceCents,
      [JsonProperty("cost_cents")] int? costCents,
      [JsonProperty("provider")] string provider,
      [JsonProperty("invoice_number")] string invoiceNumber,
      [JsonProperty("description")] string description,
      [JsonProperty("taxable")] bool? taxable,
      [JsonProperty("vendor_id")] int? vendorId,
      [JsonProperty("invoice_date")] DateTime? invoiceDate) {
      Id = id;
      CreatedAt = createdAt;
      UpdatedAt = updatedAt;
      Name = name;
      PriceCents = priceCents;
      CostCents = costCents;
      Provider = provider;
      InvoiceNumber = invoiceNumber;
      Description = description;
      Taxable = taxable;
      VendorId = vendorId;
      InvoiceDate = invoiceDate;
    }

    /// <summary>
    /// The id of the sublet
    /// </summary>
    [JsonProperty("id")]
    public int Id { get; }

    /// <summary>
    /// The date that the sublet was created at
    /// </summary>
    [JsonProperty("created_at")]
    public DateTime CreatedAt { get; }

    /// <summary>
    /// The date that the sublet was last updated at
    /// </summary>
    [JsonProperty("updated_at")]
    public DateTime UpdatedAt { get; }

    /// <summary>
    /// The sublet name
    /// </summary>
    [JsonProperty("name")]
    public string Name { get; }

    /// <summary>
    /// The price cents of the sublet
    /// </summary>
    [JsonProperty("price_cents")]
    public int? PriceCents { get; }

    /// <summary>
    /// The cost cents the shop paid of the sublet
    /// </summary>
    [JsonProperty("cost_cents")]
    public int? CostCents { get; }

    /// <summary>
    /// The provider of the sublet
    /// </summary>
    [JsonProperty("provider")]
    public string Provider { get; }

    /// <summary>
    /// The invoice number for the sublet
    /// </summary>
    [JsonProperty("invoice_number")]
    public string InvoiceNumber { get; }

    /// <summary>
    /// The description of the sublet
    /// </summary>
    [JsonProperty("description")]
    public string Description { get; }

    /// <summary>
    /// Whether or not the sublet is taxable
    /// </summary>
    [JsonProperty("taxable")]
    public bool? Taxable { get; }

    /// <summary>
    /// The vendor this sublet is related to
    /// </summary>
    [JsonProperty("vendor_id")]
    public int? VendorId { get; }

    /// <summary>
    /// The invoice date for the invoice for the sublet
    /// </summary>
    [JsonProperty("invoice_date")]
    public DateTime? InvoiceDate { get; }
  }
}
