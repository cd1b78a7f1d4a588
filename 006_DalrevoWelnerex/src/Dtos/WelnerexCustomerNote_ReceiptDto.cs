/*
 * Immutable Json.NET receipt for one customer note that implements
 * IEntityRcptDto<WelnerexEntityUpdate_ReceiptErrorDto>. It repeats the welnerexCustomerNoteId and
 * welnerexCustomerNoteVersion keys of WelnerexCustomerNote_DownDto and adds optional timing, error
 * and fromROWriter parts.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dalrevo.Welnerex.Dtos
{
  public sealed class WelnerexCustomerNote_ReceiptDto : IEntityRcptDto<WelnerexEntityUpdate_ReceiptErrorDto>
  {
    /// <summary>
    /// No argument is validated. timeTakenMS, error and fromROWriter default to null, so a receipt
    /// may carry an error, a fromROWriter result, both or neither.
    /// </summary>
    [JsonConstructor]
    public WelnerexCustomerNote_ReceiptDto(
      [JsonProperty("welnerexCustomerNoteId")] int welnerexCustomerNoteId,
      [JsonProperty("welnerexCustomerNoteVersion")] long welnerexCustomerNoteVersion,
      [JsonProperty("timeTakenMS")] int? timeTakenMS = null,
      [JsonProperty("error")] WelnerexEntityUpdate_ReceiptErrorDto error = null,
      [JsonProperty("fromROWriter")] WelnerexCustomerNote_ROWriter_ReceiptDto fromROWriter = null
      )
    {
      WelnerexCustomerNoteId = welnerexCustomerNoteId;
      WelnerexCustomerNoteVersion = welnerexCustomerNoteVersion;
      
      TimeTakenMS = timeTakenMS;
      Error = error;
      FromROWriter = fromROWriter;
    }

    [JsonExtensionData]
    public IDictionary<string, JToken> ExtensionData { get; set; }


    [JsonProperty("welnerexCustomerNoteId")]
    public int WelnerexCustomerNoteId { get; }

    [JsonProperty("welnerexCustomerNoteVersion")]
    public long WelnerexCustomerNoteVersion { get; }

    /// <summary>
    /// Being an int?, TimeTakenMS stays null when the key is absent rather than reading as 0.
    /// </summary>
    [JsonProperty("timeTakenMS")]
    public int? TimeTakenMS { get; }


    [JsonProperty("error")]
    public WelnerexEntityUpdate_ReceiptErrorDto Error { get; }

    [JsonProperty("fromROWriter")]
    public WelnerexCustomerNote_ROWriter_ReceiptDto FromROWriter { get; }
  }
}
