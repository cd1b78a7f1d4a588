/*
 * Immutable Json.NET shape of the fromROWriter part of WelnerexLaborOpCategory_UpDto, keyed
 * CATAGORY, DESCRIPT, Inactive, row_GUID, CSGUID and LICNO.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dalrevo.Welnerex.Dtos
{
  public sealed class WelnerexLaborOpCategory_ROWriter_UpDto
  {
    [JsonConstructor]
    public WelnerexLaborOpCategory_ROWriter_UpDto(
      [JsonProperty("CATAGORY")] string catagory,
      [JsonProperty("DESCRIPT")] string description,
      [JsonProperty("Inactive")] bool inactive,
      [JsonProperty("row_GUID")] Guid rowGuid,
      [JsonProperty("CSGUID")] Guid csGuid,
      [JsonProperty("LICNO")] int licNo
      )
    {
      // CATAGORY is checked before DESCRIPT, so with both null the exception names catagory. Only
      // these two strings are guarded.
      if(catagory == null)
        throw new ArgumentNullException(nameof(catagory));
      Catagory = catagory;
      if(description == null)
        throw new ArgumentNullException(nameof(description));
      Description = description;

      // Inactive is a plain bool, so a missing key reads as false rather than failing.
      Inactive = inactive;
      RowGuid = rowGuid;
      CSGuid = csGuid;
      LicNo = licNo;
    }

    [JsonExtensionData]
    public IDictionary<string, JToken> ExtensionData { get; set; }

    [JsonProperty("CATAGORY")]
    public string Catagory { get; }

    [JsonProperty("DESCRIPT")]
    public string Description { get; }

    [JsonProperty("Inactive")]
    public bool Inactive { get; }

    [JsonProperty("row_GUID")]
    public Guid RowGuid { get; }

    [JsonProperty("CSGUID")]
    public Guid CSGuid { get; }

    [JsonProperty("LICNO")]
    public int LicNo { get; }
  }
}
