/*
 * Maps one service line of a repair order; SMRepairOrder.Services holds a list of these. It is a
 * flat set of settable properties that Newtonsoft fills by JSON key. Any key left out keeps its
 * initializer: 0, false, null or DateTime.MinValue. Amounts are int cents and percentages whole
 * ints. EPA, discount, tax, GST, PST, HST and shop supplies each come as a cents, percent and
 * value-type group. Fees, labors, parts, subcontracts and tires hang off the service as child
 * lists.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace VelsaVel.Data.WebServices.ShopMonkey.Dtos;

/// <summary>
/// Ids here are plain strings, unlike the typed ids in SMRepairOrder. Comparing them with those
/// typed ids needs a conversion.
/// </summary>
public class Service : BaseDto
{
  [JsonProperty("id")]
  public string Id { get; set; } = null;

  [JsonProperty("createdDate")]
  public DateTime CreatedDate { get; set; } = DateTime.MinValue;

  [JsonProperty("updatedDate")]
  public DateTime? UpdatedDate { get; set; } = null;

  [JsonProperty("companyId")]
  public string CompanyId { get; set; } = null;

  [JsonProperty("locationId")]
  public string LocationId { get; set; } = null;

  [JsonProperty("name")]
  public string Name { get; set; } = null;

  [JsonProperty("note")]
  public string Note { get; set; } = null;

  [JsonProperty("orderId")]
  public string OrderId { get; set; } = null;

  [JsonProperty("lumpSum")]
  public bool LumpSum { get; set; } = false;

  [JsonProperty("recommended")]
  public bool Recommended { get; set; } = false;

  /// <summary>
  /// Each group pairs a cents field, a percent field and a value-type string. The percent and cents
  /// fields both default to 0, so an absent value reads as zero.
  /// </summary>
  [JsonProperty("epaPercent")]
  public int EpaPercent { get; set; } = 0;

  [JsonProperty("epaCents")]
  public int EpaCents { get; set; } = 0;

  [JsonProperty("epaValueType")]
  public string EpaValueType { get; set; } = null;

  [JsonProperty("discountCents")]
  public int DiscountCents { get; set; } = 0;

  [JsonProperty("discountPercent")]
  public int DiscountPercent { get; set; } = 0;

  [JsonProperty("discountValueType")]
  public string DiscountValueType { get; set; } = null;

  [JsonProperty("taxCents")]
  public int TaxCents { get; set; } = 0;

  [JsonProperty("taxPercent")]
  public int TaxPercent { get; set; } = 0;

  [JsonProperty("taxValueType")]
  public string TaxValueType { get; set; } = null;

  [JsonProperty("gstCents")]
  public int GstCents { get; set; } = 0;

  [JsonProperty("gstPercent")]
  public int GstPercent { get; set; } = 0;

  [JsonProperty("gstValueType")]
  public string GstValueType { get; set; } = null;

  [JsonProperty("pstCents")]
  public int PstCents { get; set; } = 0;

  [JsonProperty("pstPercent")]
  public int PstPercent { get; set; } = 0;

  [JsonProperty("pstValueType")]
  public string PstValueType { get; set; } = null;

  [JsonProperty("hstCents")]
  public int HstCents { get; set; } = 0;

  [JsonProperty("hstPercent")]
  public int HstPercent { get; set; } = 0;

  [JsonProperty("hstValueType")]
  public string HstValueType { get; set; } = null;

  /// <summary>
  /// ShopSuppliesApplied is a separate flag, so a zero ShopSuppliesCents does not by itself show
  /// whether supplies were applied.
  /// </summary>
  [JsonProperty("shopSuppliesApplied")]
  public bool ShopSuppliesApplied { get; set; } = false;

  [JsonProperty("shopSuppliesCents")]
  public int ShopSuppliesCents { get; set; } = 0;

  [JsonProperty("shopSuppliesPercent")]
  public int ShopSuppliesPercent { get; set; } = 0;

  [JsonProperty("shopSuppliesValueType")]
  public string ShopSuppliesValueType { get; set; } = null;

  [JsonProperty("authorizationStatus")]
  public string AuthorizationStatus { get; set; } = null;

  /// <summary>
  /// The calculated amounts are separate fields from the entered amounts above. All are
  /// non-nullable and default to 0 when absent.
  /// </summary>
  [JsonProperty("calculatedPartsCents")]
  public int CalculatedPartsCents { get; set; } = 0;

  [JsonProperty("calculatedTiresCents")]
  public int CalculatedTiresCents { get; set; } = 0;

  [JsonProperty("calculatedLaborCents")]
  public int CalculatedLaborCents { get; set; } = 0;

  [JsonProperty("calculatedSubcontractsCents")]
  public int CalculatedSubcontractsCents { get; set; } = 0;

  [JsonProperty("calculatedFeeCents")]
  public int CalculatedFeeCents { get; set; } = 0;

  [JsonProperty("calculatedEpaCents")]
  public int CalculatedEpaCents { get; set; } = 0;

  [JsonProperty("calculatedDiscountCents")]
  public int CalculatedDiscountCents { get; set; } = 0;

  [JsonProperty("calculatedDiscountPercent")]
  public int CalculatedDiscountPercent { get; set; } = 0;

  [JsonProperty("calculatedShopSuppliesCents")]
  public int CalculatedShopSuppliesCents { get; set; } = 0;

  [JsonProperty("calculatedTaxCents")]
  public int CalculatedTaxCents { get; set; } = 0;

  /// <summary>
  /// Ordinal defaults to 0, so several services sent without one share the same position.
  /// </summary>
  [JsonProperty("ordinal")]
  public int Ordinal { get; set; } = 0;

  [JsonProperty("hidden")]
  public bool Hidden { get; set; } = false;

  [JsonProperty("totalCents")]
  public int TotalCents { get; set; } = 0;

  [JsonProperty("sourceServiceId")]
  public string SourceServiceId { get; set; } = null;

  /// <summary>
  /// DeferredDate is nullable, unlike CreatedDate, so null marks "not deferred or not sent".
  /// </summary>
  [JsonProperty("deferredDate")]
  public DateTime? DeferredDate { get; set; } = null;

  [JsonProperty("deferredReason")]
  public string DeferredReason { get; set; } = null;

  [JsonProperty("excludedFromDeferred")]
  public bool ExcludedFromDeferred { get; set; } = false;

  [JsonProperty("revived")]
  public bool Revived { get; set; } = false;

  /// <summary>
  /// RevivedFromId has no initializer, but as a string it still starts as null, the same as the
  /// other ids.
  /// </summary>
  [JsonProperty("revivedFromId")]
  public string RevivedFromId { get; set; }

  /// <summary>
  /// Each child list is null when its key is missing or null, and never an empty default. Callers
  /// must null-check before iterating or summing.
  /// </summary>
  [JsonProperty("fees")]
  public List<Fee> Fees { get; set; } = null;

  [JsonProperty("labors")]
  public List<Labor> Labors { get; set; } = null;

  [JsonProperty("parts")]
  public List<Part> Parts { get; set; } = null;

  [JsonProperty("subcontracts")]
  public List<Subcontract> Subcontracts { get; set; } = null;

  [JsonProperty("tires")]
  public List<Tire> Tires { get; set; } = null;

}
