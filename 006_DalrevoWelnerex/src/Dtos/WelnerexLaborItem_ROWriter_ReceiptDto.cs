/*
 * Immutable Json.NET shape of the fromROWriter part of WelnerexLaborItem_ReceiptDto. It holds row
 * ids, a creation time, ROVERSION, an optional LaborID, ITEM_NO and DESC_LINES.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dalrevo.Welnerex.Dtos
{
  public sealed class WelnerexLaborItem_ROWriter_ReceiptDto
  {
    /// <summary>
    /// LaborID is a Guid? and may be null. The other Guid, DateTime, int and long keys are plain
    /// value types that take their default when absent instead of failing.
    /// </summary>
    [JsonConstructor]
    public WelnerexLaborItem_ROWriter_ReceiptDto(
      [JsonProperty("ROWID")] Guid rowId,
      [JsonProperty("CREATED")] DateTime created,
      [JsonProperty("row_GUID")] Guid rowGuid,
      [JsonProperty("CSGUID")] Guid csGuid,
      [JsonProperty("LICNO")] int licNo,
      [JsonProperty("ROVERSION")] long rowVersion,
      [JsonProperty("LaborID")] Guid? laborId,
      [JsonProperty("ITEM_NO")] string itemNo,
      [JsonProperty("DESC_LINES")] string descLines
      )
    {
      RowId = rowId;
      Created = created;
      RowGuid = rowGuid;
      CSGuid = csGuid;
      LicNo = licNo;
      RowVersion = rowVersion;
      LaborId = laborId;

      // ITEM_NO is checked before DESC_LINES, so when both are null the ArgumentNullException
      // names itemNo. These two strings are the only arguments checked.
      if(itemNo == null)
        throw new ArgumentNullException(nameof(itemNo));
      ItemNo = itemNo;
      if(descLines == null)
        throw new ArgumentNullException(nameof(descLines));
      DescLines = descLines;
    }

    [JsonExtensionData]
    public IDictionary<string, JToken> ExtensionData { get; set; }


    [JsonProperty("ROWID")]
    public Guid RowId { get; }

    [JsonProperty("CREATED")]
    public DateTime Created { get; }

    [JsonProperty("row_GUID")]
    public Guid RowGuid { get; }

    [JsonProperty("CSGUID")]
    public Guid CSGuid { get; }

    [JsonProperty("LICNO")]
    public int LicNo { get; }

    [JsonProperty("ROVERSION")]
    public long RowVersion { get; }

    [JsonProperty("LaborID")]
    public Guid? LaborId { get; }

    [JsonProperty("ITEM_NO")]
    public string ItemNo { get; }

    [JsonProperty("DESC_LINES")]
    public string DescLines { get; }
  }
}
