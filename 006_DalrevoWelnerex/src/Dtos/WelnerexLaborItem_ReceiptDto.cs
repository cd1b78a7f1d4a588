/*
 * Immutable Json.NET receipt for one labor item that implements
 * IEntityRcptDto<WelnerexEntityUpdate_ReceiptErrorDto>. It echoes welnerexLaborItemId and
 * welnerexLaborItemVersion and adds optional timeTakenMS, error and fromROWriter.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dalrevo.Welnerex.Dtos
{
  public sealed class WelnerexLaborItem_ReceiptDto : IEntityRcptDto<WelnerexEntityUpdate_ReceiptErrorDto>
  {
    /// <summary>
    /// Only the id and version lack defaults. The other three default to null and none is
    /// validated, so a receipt can carry an error, a WelnerexLaborItem_ROWriter_ReceiptDto, both or
    /// neither.
    /// </summary>
    [JsonConstructor]
    public WelnerexLaborItem_ReceiptDto(
      [JsonProperty("welnerexLaborItemId")] int welnerexLaborItemId,
      [JsonProperty("welnerexLaborItemVersion")] long welnerexLaborItemVersion,
      [JsonProperty("timeTakenMS")] int? timeTakenMS = null,
      [JsonProperty("error")] WelnerexEntityUpdate_ReceiptErrorDto error = null,
      [JsonProperty("fromROWriter")] WelnerexLaborItem_ROWriter_ReceiptDto fromROWriter = null
      )
    {
      WelnerexLaborItemId = welnerexLaborItemId;
      WelnerexLaborItemVersion = welnerexLaborItemVersion;

      TimeTakenMS = timeTakenMS;
      Error = error;
      FromROWriter = fromROWriter;
    }

    [JsonExtensionData]
    public IDictionary<string, JToken> ExtensionData { get; set; }


    [JsonProperty("welnerexLaborItemId")]
    public int WelnerexLaborItemId { get; }

    [JsonProperty("welnerexLaborItemVersion")]
    public long WelnerexLaborItemVersion { get; }

    /// <summary>
    /// Being an int?, TimeTakenMS stays null for a missing key rather than becoming 0.
    /// </summary>
    [JsonProperty("timeTakenMS")]
    public int? TimeTakenMS { get; }

    
    [JsonProperty("error")]
    public WelnerexEntityUpdate_ReceiptErrorDto Error { get; }

    [JsonProperty("fromROWriter")]
    public WelnerexLaborItem_ROWriter_ReceiptDto FromROWriter { get; }
  }
}
