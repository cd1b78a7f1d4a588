using System;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;
using JsonPropertyAttribute = Newtonsoft.Json.JsonPropertyAttribute;

namespace VelsaVel.Data.WebServices.ShopWare.Dtos {
  /// <summary>
  /// Immutable inspection record nested under a service; name, state and detail are kept as the raw
  /// strings sent.
  /// </summary>
  public class InspectionDto {
    /// <summary>
    /// Id and both timestamps are non-nullable, so a missing JSON value leaves them at 0 and
    /// DateTime.MinValue instead of null.
    /// </summary>
    [JsonConstructor]
    public InspectionDto([JsonProperty("id")] int id,
      [JsonProperty("created_at")] DateTime createdAt,
      [JsonProperty("updated_at")] DateTime updatedAt,
      [JsonProperty("name")] string name,
      [JsonProperty("state")] string state,
      [JsonProperty("detail")] string detail) {
      Id = id;
      CreatedAt = createdAt;
      UpdatedAt = updatedAt;
      Name = name;
      State = state;
      Detail = detail;
    }

    /// <summary>
    /// The inspection id
    /// </summary>
    [JsonProperty("id")]
    public int Id { get; }

    /// <summary>
    /// The date that the inspection was created at
    /// </summary>
    [JsonProperty("created_at")]
    public DateTime CreatedAt { get; }

    /// <summary>
    /// The date that the inspection was updated at
    /// </summary>
    [JsonProperty("updated_at")]
    public DateTime UpdatedAt { get; }

    /// <summary>
    /// The inspection name
    /// </summary>
    [JsonProperty("name")]
    public string Name { get; }

    /// <summary>
    /// The inspection state
    /// </summary>
    [JsonProperty("state")]
    public string State { get; }

    /// <summary>
    /// The inspection detail
    /// </summary>
    [JsonProperty("detail")]
    public string Detail { get; }
  }
}
