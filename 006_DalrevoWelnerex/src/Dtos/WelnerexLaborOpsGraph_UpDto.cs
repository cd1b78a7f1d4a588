/*
 * Immutable Json.NET shape of a labor operations graph made of two lists: laborCategories of
 * WelnerexLaborOpCategory_UpDto and laborOps of WelnerexLaborOp_UpDto. No link between entries of
 * the two lists is checked here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dalrevo.Welnerex.Dtos
{
  public sealed class WelnerexLaborOpsGraph_UpDto
  {
    [JsonConstructor]
    public WelnerexLaborOpsGraph_UpDto(
      [JsonProperty("laborCategories")] IReadOnlyList<WelnerexLaborOpCategory_UpDto> laborCategories,
      [JsonProperty("laborOps")] IReadOnlyList<WelnerexLaborOp_UpDto> laborOps
      )
    {
      // Both lists are null-checked before either is scanned for null entries. So with a null
      // laborOps and a null entry in laborCategories, the ArgumentNullException for laborOps is
      // thrown.
      if(laborCategories == null)
        throw new ArgumentNullException(nameof(laborCategories));
      LaborCategories = laborCategories;
      if(laborOps == null)
        throw new ArgumentNullException(nameof(laborOps));
      LaborOps = laborOps;

      // Empty lists pass. When both lists hold a null entry, the ArgumentException names
      // laborCategories, because categories are scanned first.
      if(laborCategories.Any((i)=>i == null)){
        throw new ArgumentException(
          "Collection cannot contain null entries, but at least 1 null was encountered in this parameter argument.",
           nameof(laborCategories));
      }
      if(laborOps.Any((i)=>i == null)){
        throw new ArgumentException(
          "Collection cannot contain null entries, but at least 1 null was encountered in this parameter argument.",
           nameof(laborOps));
      }
    }

    [JsonExtensionData]
    public IDictionary<string, JToken> ExtensionData { get; set; }


    [JsonProperty("laborCategories")]
    public IReadOnlyList<WelnerexLaborOpCategory_UpDto> LaborCategories { get; }

    [JsonProperty("laborOps")]
    public IReadOnlyList<WelnerexLaborOp_UpDto> LaborOps { get; }
  }
}
