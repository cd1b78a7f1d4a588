/*
 * Immutable customer record read from upper-case JSON keys such as CUST_NO and ROVERSION, carried
 * by WelnerexCustomer_UpDto as its fromROWriter value.
 */
namespace Dalrevo.Welnerex.Dtos;

[method: JsonConstructor]
public sealed class WelnerexCustomer_ROWriter_UpDto(
    [JsonProperty("CUST_NO")] string custNo,
    [JsonProperty("CSGUID")] Guid csGuid,
    [JsonProperty("LICNO")] int licNo,
    [JsonProperty("row_GUID")] Guid rowGuid,
    [JsonProperty("ROVERSION")] long rowVersion,
    [JsonProperty("CNOTES")] string cNotes,
    [JsonProperty("Hidden")] bool hidden)
{
    /// <summary>
    /// A null custNo, including a null or missing CUST_NO in JSON, throws ArgumentNullException
    /// during construction.
    /// </summary>
    [JsonProperty("CUST_NO")]
    public string CustNo { get; } = custNo ?? throw new ArgumentNullException(nameof(custNo));

    [JsonProperty("CSGUID")]
    public Guid CSGuid { get; } = csGuid;

    [JsonProperty("LICNO")]
    public int LicNo { get; } = licNo;

    [JsonProperty("row_GUID")]
    public Guid RowGuid { get; } = rowGuid;

    [JsonProperty("ROVERSION")]
    public long RowVersion { get; } = rowVersion;

    /// <summary>
    /// CNOTES is checked for null the same way.
    /// </summary>
    [JsonProperty("CNOTES")]
    public string CNotes { get; } = cNotes ?? throw new ArgumentNullException(nameof(cNotes));

    [JsonProperty("Hidden")]
    public bool Hidden { get; } = hidden;

    /// <summary>
    /// Unmapped JSON properties are kept here, so they are written back on serialization.
    /// </summary>
    [JsonExtensionData]
    public IDictionary<string, JToken?>? ExtensionData { get; set; }
}
