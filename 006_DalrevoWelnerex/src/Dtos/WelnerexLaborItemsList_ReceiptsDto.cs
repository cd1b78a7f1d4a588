/*
 * Immutable Json.NET wrapper around a list of WelnerexLaborItem_ReceiptDto, under the same
 * laborItems key that WelnerexLaborItemsList_DownDto uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dalrevo.Welnerex.Dtos
{
  public sealed class WelnerexLaborItemsList_ReceiptsDto
  {
    [JsonConstructor]
    public WelnerexLaborItemsList_ReceiptsDto(
      [JsonProperty("laborItems")] IReadOnlyList<WelnerexLaborItem_ReceiptDto> laborItems)
    {
      // A null list is rejected before the entry scan, which needs a list to enumerate. An empty
      // list is accepted, while a list such as [a, null] fails with ArgumentException.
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
    public IReadOnlyList<WelnerexLaborItem_ReceiptDto> LaborItems { get; }
  }
}
