using System;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;
using JsonPropertyAttribute = Newtonsoft.Json.JsonPropertyAttribute;

namespace VelsaVel.Data.WebServices.ShopWare.Dtos {
  /// <summary>
  /// One labor line on a service; every field past the timestamps is nullable, so hours, taxability
  /// and technician may be absent.
  /// </summary>
  public class LaborDto {
    /// <summary>
    /// Hours is decimal so fractional values such as 1.5 keep their exact value.
    /// </summary>
    [JsonConstructor]
    public LaborDto([JsonProperty("id")] int id,
      [JsonProperty("created_at")] DateTime createdAt,
      [JsonProperty("updated_at")] DateTime updatedAt,
      [JsonProperty("name")] string name,
      [JsonProperty("technician_id")] int? technicianId,
      [JsonProperty("taxable")] bool? taxable,
      [JsonProperty("hours")] decimal? hours) {
      Id = id;
      CreatedAt = createdAt;
      UpdatedAt = updatedAt;
      Name = name;
      TechnicianId = technicianId;
      Taxable = taxable;
      Hours = hours;
    }

    /// <summary>
    /// The id of the labor
    /// </summary>
    [JsonProperty("id")]
    public int Id { get; }

    /// <summary>
    /// The date that the labor item was created at
    /// </summary>
    [JsonProperty("created_at")]
    public DateTime CreatedAt { get; }

    /// <summary>
    /// The date that the labor was last updated at
    /// </summary>
    [JsonProperty("updated_at")]
    public DateTime UpdatedAt { get; }

    /// <summary>
    /// The labor item's name
    /// </summary>
    [JsonProperty("name")]
    public string Name { get; }

    /// <summary>
    /// The id of the tech doing the labor
    /// </summary>
    [JsonProperty("technician_id")]
    public int? TechnicianId { get; }

    /// <summary>
    /// Whether or not the labor is taxable
    /// </summary>
    [JsonProperty("taxable")]
    public bool? Taxable { get; }

    /// <summary>
    /// How many hours the labor was for
    /// </summary>
    [JsonProperty("hours")]
    public decimal? Hours { get; }
  }
}
