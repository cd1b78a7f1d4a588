/*
 * Immutable Json.NET shape of the fromROWriter part of WelnerexLaborOp_UpDto. It holds CATAGORY
 * and LABOR_OP codes, a LaborLookup, an Inactive flag, and the ROWID, row_GUID, CSGUID and LICNO
 * keys.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dalrevo.Welnerex.Dtos
{
  public sealed class WelnerexLaborOp_ROWriter_UpDto
  {
    [JsonConstructor]
    public WelnerexLaborOp_ROWriter_UpDto(
      [JsonProperty("CATAGORY")] string categoryCode,
      [JsonProperty("LABOR_OP")] string laborOpCode,
      [JsonProperty("LaborLookup")] string laborLookup,
      [JsonProperty("Inactive")] bool inactive,

      [JsonProperty("ROWID")] Guid rowId,
      [JsonProperty("row_GUID")] Guid rowGuid,
      [JsonProperty("CSGUID")] Guid csGuid,
      [JsonProperty("LICNO")] int licNo
      )
    {
      // CATAGORY and LABOR_OP must be non-null and are checked in that order, so with both missing
      // the exception names categoryCode. LaborLookup is stored unchecked and may be null.
      if(categoryCode == null)
        throw new ArgumentNullException(nameof(categoryCode));
      CategoryCode = categoryCode;
      if(laborOpCode == null)
        throw new ArgumentNullException(nameof(laborOpCode));
      LaborOpCode = laborOpCode;
      LaborLookup = laborLookup;


      // The bool, Guid and int keys are value types without checks, so an absent key yields its
      // type's default instead of an error.
      Inactive = inactive;
      RowId = rowId;
      RowGuid = rowGuid;
      CSGuid = csGuid;
      LicNo = licNo;
    }

    [JsonExtensionData]
    public IDictionary<string, JToken> ExtensionData { get; set; }


    [JsonProperty("CATAGORY")]
    public string CategoryCode { get; }

    [JsonProperty("LABOR_OP")]
    public string LaborOpCode { get; }

    [JsonProperty("LaborLookup")]
    public string LaborLookup { get; }

    [JsonProperty("Inactive")]
    public bool Inactive { get; }

    [JsonProperty("ROWID")]
    public Guid RowId { get; }

    [JsonProperty("row_GUID")]
    public Guid RowGuid { get; }

    [JsonProperty("CSGUID")]
    public Guid CSGuid { get; }

    [JsonProperty("LICNO")]
    public int LicNo { get; }
  }
}
