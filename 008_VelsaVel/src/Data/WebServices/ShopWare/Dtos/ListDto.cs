using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;
using JsonPropertyAttribute = Newtonsoft.Json.JsonPropertyAttribute;

namespace VelsaVel.Data.WebServices.ShopWare.Dtos {
  /// <summary>
  /// One page of a paged listing; results hold only this page, while TotalCount and TotalPages
  /// describe the whole query.
  /// </summary>
  public class ListDto<T> {
    /// <summary>
    /// With a single public constructor Newtonsoft.Json binds it by parameter name and the
    /// JsonProperty names, even without JsonConstructor.
    /// </summary>
    public ListDto([JsonProperty("results")] List<T> results,
      [JsonProperty("limit")] int limit,
      [JsonProperty("limited")] bool isLimited,
      [JsonProperty("total_count")] int totalCount,
      [JsonProperty("current_page")] int currentPage,
      [JsonProperty("total_pages")] int totalPages) {
      // A missing or null "results" becomes an empty array, so callers can iterate Results without
      // a null check.
      Results = (IReadOnlyList<T>)results ?? Array.Empty<T>();
      Limit = limit;
      IsLimited = isLimited;
      TotalCount = totalCount;
      CurrentPage = currentPage;
      TotalPages = totalPages;
    }

    /// <summary>
    /// The list of results
    /// </summary>
    [JsonProperty("results")]
    public IReadOnlyList<T> Results { get; }

    /// <summary>
    /// The limit
    /// </summary>
    [JsonProperty("limit")]
    public int Limit { get; }

    /// <summary>
    /// whether or not the list was limited
    /// </summary>
    [JsonProperty("limited")]
    public bool IsLimited { get; }

    /// <summary>
    /// The total count of items
    /// </summary>
    [JsonProperty("total_count")]
    public int TotalCount { get; }

    /// <summary>
    /// The current page
    /// </summary>
    [JsonProperty("current_page")]
    public int CurrentPage { get; }

    /// <summary>
    /// The total number of pages
    /// </summary>
    [JsonProperty("total_pages")]
    public int TotalPages { get; }

    /// <summary>
    /// The page index, which is current page - 1
    /// </summary>
    [JsonIgnore]
    public int PageIndex => CurrentPage - 1;

    /// <summary>
    /// The time taken
    /// </summary>
    internal TimeSpan TimeTaken { get; set; }
  }
}
