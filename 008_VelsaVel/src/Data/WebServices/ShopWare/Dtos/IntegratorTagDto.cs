using System;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;
using JsonPropertyAttribute = Newtonsoft.Json.JsonPropertyAttribute;

namespace VelsaVel.Data.WebServices.ShopWare.Dtos {
  /// <summary>
  /// Generic key/value tag attached to another record, which is identified by the TaggableType
  /// string plus TaggableId.
  /// </summary>
  public class IntegratorTagDto {
    /// <summary>
    /// TaggableId is nullable, so a tag may carry no target id; Id and the timestamps fall back to
    /// 0 and DateTime.MinValue when absent.
    /// </summary>
    [JsonConstructor]
    public IntegratorTagDto([JsonProperty("id")] int id,
      [JsonProperty("created_at")] DateTime createdAt,
      [JsonProperty("updated_at")] DateTime updatedAt,
      [JsonProperty("taggable_type")] string taggableType,
      [JsonProperty("taggable_id")] int? taggableId,
      [JsonProperty("name")] string name,
      [JsonProperty("value")] string value) {
      Id = id;
      CreatedAt = createdAt;
      UpdatedAt = updatedAt;
      TaggableType = taggableType;
      TaggableId = taggableId;
      Name = name;
      Value = value;
    }

    /// <summary>
    /// The integrator tag id
    /// </summary>
    [JsonProperty("id")]
    public int Id { get; }

    /// <summary>
    /// The date the integrator tag was created at
    /// </summary>
    [JsonProperty("created_at")]
    public DateTime CreatedAt { get; }

    /// <summary>
    /// The date the integrator tag was updated at
    /// </summary>
    [JsonProperty("updated_at")]
    public DateTime UpdatedAt { get; }

    /// <summary>
    /// The taggable type, which is the object type this integrator tag refers to
    /// </summary>
    [JsonProperty("taggable_type")]
    public string TaggableType { get; }

    /// <summary>
    /// The taggable id which is the id for the object this integrator tag refers to
    /// </summary>
    [JsonProperty("taggable_id")]
    public int? TaggableId { get; }

    /// <summary>
    /// The name of the integrator tag
    /// </summary>
    [JsonProperty("name")]
    public string Name { get; }

    /// <summary>
    /// The value of the integrator tag
    /// </summary>
    [JsonProperty("value")]
    public string Value { get; }
  }

}
