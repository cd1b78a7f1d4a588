/*
 * Immutable Json.NET shape of the nested forROWriter object of a labor item, holding RO_CSGUID,
 * RO_LICNO, RO_NO, CATAGORY and LABOR_OP.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dalrevo.Welnerex.Dtos
{
  public sealed class WelnerexLaborItem_ROWriter_DownDto
  {
    [JsonConstructor]
    public WelnerexLaborItem_ROWriter_DownDto(
      [JsonProperty("RO_CSGUID")] Guid roCSGuid,
      [JsonProperty("RO_LICNO")] int roLicNo,
      [JsonProperty("RO_NO")] string roNo,
      [JsonProperty("CATAGORY")] string categoryCode,
      [JsonProperty("LABOR_OP")] string laborOpCode
      )
    {
      ROCSGuid = roCSGuid;
      ROLicNo = roLicNo;
      // RO_NO, CATAGORY and LABOR_OP are checked in that order, and the first null one throws
      // ArgumentNullException naming its parameter. For example, with RO_NO and LABOR_OP both
      // missing, the exception names roNo. RO_CSGUID and RO_LICNO are not checked.
      if(roNo == null)
        throw new ArgumentNullException(nameof(roNo));
      RONo = roNo;

      if(categoryCode == null)
        throw new ArgumentNullException(nameof(categoryCode));
      CategoryCode = categoryCode;
      if(laborOpCode == null)
        throw new ArgumentNullException(nameof(laborOpCode));
      LaborOpCode = laborOpCode;
      
    }

    [JsonExtensionData]
    public IDictionary<string, JToken> ExtensionData { get; set; }


    [JsonProperty("RO_CSGUID")]
    public Guid ROCSGuid { get; }

    [JsonProperty("RO_LICNO")]
    public int ROLicNo { get; }

    [JsonProperty("RO_NO")]
    public string RONo { get; }

    [JsonProperty("CATAGORY")]
    public string CategoryCode { get; }

    [JsonProperty("LABOR_OP")]
    public string LaborOpCode { get; }
  }
}
