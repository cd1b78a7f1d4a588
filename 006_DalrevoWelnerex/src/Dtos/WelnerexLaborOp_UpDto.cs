/*
 * Immutable Json.NET shape of a labor operation whose only required value is text. displayCode,
 * displayName and fromROWriter are optional.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dalrevo.Welnerex.Dtos
{
  public sealed class WelnerexLaborOp_UpDto
  {
    [JsonConstructor]
    public WelnerexLaborOp_UpDto(
      [JsonProperty("text")] string text,
      [JsonProperty("displayCode")] string displayCode = null,
      [JsonProperty("displayName")] string displayName = null,
      [JsonProperty("fromROWriter")] WelnerexLaborOp_ROWriter_UpDto fromROWriter = null
      )
    {
      DisplayCode = displayCode;
      DisplayName = displayName;
      
      // A missing or null text key throws ArgumentNullException during construction, so Json.NET
      // cannot produce the object at all, even though the optional values were already assigned.
      if(text == null)
        throw new ArgumentNullException(nameof(text));
      Text = text;

      FromROWriter = fromROWriter;
    }

    [JsonExtensionData]
    public IDictionary<string, JToken> ExtensionData { get; set; }


    [JsonProperty("displayCode")]
    public string DisplayCode { get; }

    [JsonProperty("displayName")]
    public string DisplayName { get; }


    [JsonProperty("text")]
    public string Text { get; }

    [JsonProperty("fromROWriter")]
    public WelnerexLaborOp_ROWriter_UpDto FromROWriter { get; }
  }
}
