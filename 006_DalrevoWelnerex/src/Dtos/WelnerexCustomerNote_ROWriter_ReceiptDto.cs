/*
 * Immutable Json.NET shape carrying ROVersionDown, ROVersionUp and Text. Its constructor stores
 * both versions as given and rejects only a null Text.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dalrevo.Welnerex.Dtos
{
  public sealed class WelnerexCustomerNote_ROWriter_ReceiptDto
  {
    [JsonConstructor]
    public WelnerexCustomerNote_ROWriter_ReceiptDto(
      [JsonProperty("ROVersionDown")] long rowVersionDown,
      [JsonProperty("ROVersionUp")] long rowVersionUp,
      [JsonProperty("Text")] string text
      )
    {
      RowVersionDown = rowVersionDown;
      RowVersionUp = rowVersionUp;

      // A missing or null Text key throws ArgumentNullException, so deserializing this object
      // fails rather than leaving Text null.
      if(text == null)
        throw new ArgumentNullException(nameof(text));
      Text = text;
    }

    [JsonExtensionData]
    public IDictionary<string, JToken> ExtensionData { get; set; }


    [JsonProperty("ROVersionDown")]
    public long RowVersionDown { get; }

    [JsonProperty("ROVersionUp")]
    public long RowVersionUp { get; }

    [JsonProperty("Text")]
    public string Text { get; }
  }
}
