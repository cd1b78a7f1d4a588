using System.Collections.Generic;
using Newtonsoft.Json;

namespace VelsaVel.Data.WebServices.TekMetric.Dtos
{
  /// <summary>
  /// One page of a list: the entries of the page and the count of all entries that match.
  /// </summary>
  public class ListResponse<T>
  {
    [JsonProperty("content")]
    public List<T> Content { get; set; } = new List<T>();

    [JsonProperty("totalElements")]
    public int TotalElements { get; set; }
  }
}
