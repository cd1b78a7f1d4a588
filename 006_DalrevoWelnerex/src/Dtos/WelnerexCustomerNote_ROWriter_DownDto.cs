/*
 * Immutable Json.NET shape of the nested forROWriter object of a customer note, keyed by names
 * such as CUST_NO, row_GUID and ROVERSION. It is built only through its [JsonConstructor], and
 * custNo is the only argument checked for null.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dalrevo.Welnerex.Dtos
{
  public sealed class WelnerexCustomerNote_ROWriter_DownDto
  {
    [JsonConstructor]
    public WelnerexCustomerNote_ROWriter_DownDto(
      [JsonProperty("welnerexCustomerNoteId")] int welnerexCustomerNoteId,
      [JsonProperty("CUST_NO")] string custNo,
      [JsonProperty("row_GUID")] Guid rowGuid,
      [JsonProperty("CSGUID")] Guid csGuid,
      [JsonProperty("LICNO")] int licNo,
      [JsonProperty("ROVERSION")] long rowVersion
      )
    {
      WelnerexCustomerNoteId = welnerexCustomerNoteId;
      // A missing or null CUST_NO throws ArgumentNullException and aborts deserialization. The
      // Guid, int and long keys have no such check and take their type's default when absent.
      if(custNo == null)
        throw new ArgumentNullException(nameof(custNo));
      CustNo = custNo;

      RowGuid = rowGuid;
      CSGuid = csGuid;
      LicNo = licNo;
      RowVersion = rowVersion;
    }

    /// <summary>
    /// Unmatched keys are kept here and written back on serialization.
    /// </summary>
    [JsonExtensionData]
    public IDictionary<string, JToken> ExtensionData { get; set; }


    [JsonProperty("welnerexCustomerNoteId")]
    public int WelnerexCustomerNoteId { get; }

    [JsonProperty("CUST_NO")]
    public string CustNo { get; }

    [JsonProperty("row_GUID")]
    public Guid RowGuid { get; }

    [JsonProperty("CSGUID")]
    public Guid CSGuid { get; }

    [JsonProperty("LICNO")]
    public int LicNo { get; }

    [JsonProperty("ROVERSION")]
    public long RowVersion { get; }
  }
}
