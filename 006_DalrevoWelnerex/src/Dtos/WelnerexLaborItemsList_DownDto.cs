/*
 * Immutable Json.NET wrapper around a list of WelnerexLaborItem_DownDto held under the laborItems
 * key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dalrevo.Welnerex.Dtos
{
  public sealed class WelnerexLaborItemsList_DownDto
  {
    [JsonConstructor]
    public WelnerexLaborItemsList_DownDto(
      [JsonProperty("laborItems")] IReadOnlyList<WelnerexLaborItem_DownDto> laborItems)
    {
      // A null list throws ArgumentNullException and a null entry throws ArgumentException. An
      // empty list passes both checks.
      LaborItems = laborItems ?? throw new ArgumentNullException(nameof(laborItems));

      if(laborItems.Any((i)=>i == null)){
        throw new ArgumentException(
          "Collection cannot contain null entries, but at least 1 null was encountered in this parameter argument.",
           nameof(laborItems));
      }
    }
     
    [JsonExtensionData]
    public IDictionary<string, JToken> ExtensionData { get; set; }


    [JsonProperty("laborItems")]
    public IReadOnlyList<WelnerexLaborItem_DownDto> LaborItems { get; }
  }
}
