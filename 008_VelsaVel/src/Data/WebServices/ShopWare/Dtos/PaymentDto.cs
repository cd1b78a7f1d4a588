using System;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;
using JsonPropertyAttribute = Newtonsoft.Json.JsonPropertyAttribute;

namespace VelsaVel.Data.WebServices.ShopWare.Dtos {
  /// <summary>
  /// Nested type and display name of a payment method, read from "payment_type_details".
  /// </summary>
  public class PaymentTypeDetailsDto {
    [JsonConstructor]
    public PaymentTypeDetailsDto([JsonProperty("type")] string type,
      [JsonProperty("name")] string name) {
      Type = type;
      Name = name;
    }

    /// <summary>
    /// The payment type
    /// </summary>
    [JsonProperty("type")]
    public string Type { get; }

    /// <summary>
    /// The payment type's name
    /// </summary>
    [JsonProperty("name")]
    public string Name { get; }
  }

  /// <summary>
  /// One payment; AmountCents is in whole cents and nullable, so a missing amount stays null rather
  /// than zero.
  /// </summary>
  public class PaymentDto {
    /// <summary>
    /// PaymentType holds the raw top-level string while PaymentTypeDetails may be null if the
    /// nested object is absent.
    /// </summary>
    [JsonConstructor]
    public PaymentDto([JsonProperty("id")] int id,
      [JsonProperty("created_at")] DateTime createdAt,
      [JsonProperty("updated_at")] DateTime updatedAt,
      [JsonProperty("payment_type")] string paymentType,
      [JsonProperty("payment_type_details")] PaymentTypeDetailsDto paymentTypeDetails,
      [JsonProperty("notes")] string notes,
      [JsonProperty("amount_cents")] int? amountCents) {
      Id = id;
      CreatedAt = createdAt;
      UpdatedAt = updatedAt;
      PaymentType = paymentType;
      PaymentTypeDetails = paymentTypeDetails;
      Notes = notes;
      AmountCents = amountCents;
    }

    /// <summary>
    /// The id of the payment
    /// </summary>
    [JsonProperty("id")]
    public int Id { get; }

    /// <summary>
    /// The date that the payment was created at
    /// </summary>
    [JsonProperty("created_at")]
    public DateTime CreatedAt { get; }

    /// <summary>
    /// The date that the payment was last updated at
    /// </summary>
    [JsonProperty("updated_at")]
    public DateTime UpdatedAt { get; }

    /// <summary>
    /// The payment type
    /// </summary>
    [JsonProperty("payment_type")]
    public string PaymentType { get; }

    /// <summary>
    /// The payment type details
    /// </summary>
    [JsonProperty("payment_type_details")]
    public PaymentTypeDetailsDto PaymentTypeDetails { get; }

    /// <summary>
    /// The payment notes
    /// </summary>
    [JsonProperty("notes")]
    public string Notes { get; }

    /// <summary>
    /// The amount of the payment in cents
    /// </summary>
    [JsonProperty("amount_cents")]
    public int? AmountCents { get; }
  }
}
