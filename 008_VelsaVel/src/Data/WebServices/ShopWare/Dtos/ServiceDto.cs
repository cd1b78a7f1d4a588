/*
 * Holds one service from a ShopWare JSON response as a read-only object, along with its nested
 * labor, part, hazmat, sublet and inspection items. Newtonsoft.Json builds it through the marked
 * constructor, matching each snake_case key to a parameter. The nested arrays become lists of the
 * matching DTO types in the same way. Every property is get-only, so nothing changes after
 * construction.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;
using JsonPropertyAttribute = Newtonsoft.Json.JsonPropertyAttribute;

namespace VelsaVel.Data.WebServices.ShopWare.Dtos {
  public class ServiceDto {
    /// <summary>
    /// This constructor is needed because every property is get-only, so Newtonsoft cannot set them
    /// after creating the object. It passes each JSON value to the parameter that carries the same
    /// key, and a missing key gives that parameter type's default.
    /// </summary>
    [JsonConstructor]
    public ServiceDto([JsonProperty("id")] int id,
      [JsonProperty("created_at")] DateTime createdAt,
      [JsonProperty("updated_at")] DateTime updatedAt,
      [JsonProperty("title")] string title,
      [JsonProperty("completed")] bool? completed,
      [JsonProperty("category_id")] int? categoryId,
      [JsonProperty("canned_job_id")] int? cannedJobId,
      [JsonProperty("comment")] string comment,
      [JsonProperty("labor_rate_cents")] int? laborRateCents,
      [JsonProperty("labors")] List<LaborDto> labors,
      [JsonProperty("parts")] List<PartDto> parts,
      [JsonProperty("hazmats")] List<HazmatDto> hazmats,
      [JsonProperty("sublets")] List<SubletDto> sublets,
      [JsonProperty("inspections")] List<InspectionDto> inspections) {
      Id = id;
      CreatedAt = createdAt;
      UpdatedAt = updatedAt;
      Title = title;
      Completed = completed;
      CategoryId = categoryId;
      CannedJobId = cannedJobId;
      Comment = comment;
      LaborRateCents = laborRateCents;
      // Each list is stored as passed in, with no empty fallback, so a null or absent array leaves
      // the property null.
      Labors = labors;
      Parts = parts;
      Hazmats = hazmats;
      Sublets = sublets;
      Inspections = inspections;
    }

    /// <summary>
    /// The id of the service
    /// </summary>
    [JsonProperty("id")]
    public int Id { get; }

    [JsonProperty("created_at")]
    public DateTime CreatedAt { get; }

    [JsonProperty("updated_at")]
    public DateTime UpdatedAt { get; }

    /// <summary>
    /// The service title
    /// </summary>
    [JsonProperty("title")]
    public string Title { get; }

    /// <summary>
    /// Whether or not the service is completed
    /// </summary>
    [JsonProperty("completed")]
    public bool? Completed { get; }

    /// <summary>
    /// Like the other optional ids, this is nullable, so a missing or null key gives null rather
    /// than zero.
    /// </summary>
    [JsonProperty("category_id")]
    public int? CategoryId { get; }

    [JsonProperty("canned_job_id")]
    public int? CannedJobId { get; }

    [JsonProperty("comment")]
    public string Comment { get; }

    [JsonProperty("labor_rate_cents")]
    public int? LaborRateCents { get; }

    [JsonProperty("labors")]
    public IReadOnlyList<LaborDto> Labors { get; }

    [JsonProperty("parts")]
    public IReadOnlyList<PartDto> Parts { get; }

    [JsonProperty("hazmats")]
    public IReadOnlyList<HazmatDto> Hazmats { get; }

    [JsonProperty("sublets")]
    public IReadOnlyList<SubletDto> Sublets { get; }

    [JsonProperty("inspections")]
    public IReadOnlyList<InspectionDto> Inspections { get; }
  }
}
