/*
 * Immutable Json.NET shape of a labor operation category with a required displayName, an optional
 * displayCode, and an optional WelnerexLaborOpCategory_ROWriter_UpDto under fromROWriter.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dalrevo.Welnerex.Dtos
{
  public sealed class WelnerexLaborOpCategory_UpDto
  {
    [JsonConstructor]
    public WelnerexLaborOpCategory_UpDto(
      [JsonProperty("displayName")] string displayName,
      [JsonProperty("displayCode")] string displayCode = null,
      [JsonProperty("fromROWriter")] WelnerexLaborOpCategory_ROWriter_UpDto fromROWriter = null
      )
    {
      DisplayCode = displayCode;
      
      // A missing or null displayName throws ArgumentNullException, so no object is produced.
      // displayCode and fromROWriter default to null and are never checked.
      if(displayName == null)
        throw new ArgumentNullException(nameof(displayName));
      DisplayName = displayName;

      FromROWriter = fromROWriter;
    }

    [JsonExtensionData]
    public IDictionary<string, JToken> ExtensionData { get; set; }


    [JsonProperty("displayCode")]    
    public string DisplayCode { get; }

    [JsonProperty("displayName")]    
    public string DisplayName { get; }

    [JsonProperty("fromROWriter")]
    public WelnerexLaborOpCategory_ROWriter_UpDto FromROWriter { get; }
  }
}
