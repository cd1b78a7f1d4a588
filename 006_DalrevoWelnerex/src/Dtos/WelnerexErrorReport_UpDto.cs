/*
 * Immutable Json.NET shape of a logged event with a UTC time, a level, a message and an optional
 * source.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dalrevo.Welnerex.Dtos
{
  public sealed class WelnerexErrorReport_UpDto
  {
    /// <summary>
    /// Required.Always makes Json.NET reject JSON in which eventUtc, level or message is missing or
    /// null. The same setting is repeated on the matching constructor parameters.
    /// </summary>
    [JsonProperty("eventUtc", Required = Required.Always)]
    public DateTime EventUtc { get; }

    [JsonProperty("level", Required = Required.Always)]
    public WelnerexEventLevel Level { get; }

    [JsonProperty("source")]
    public string Source { get; }

    [JsonProperty("message", Required = Required.Always)]
    public string Message { get; }

    [JsonConstructor]
    public WelnerexErrorReport_UpDto(
      [JsonProperty("eventUtc", Required = Required.Always)] DateTime eventUtc,
      [JsonProperty("level", Required = Required.Always)] WelnerexEventLevel level,
      [JsonProperty("message", Required = Required.Always)] string message,
      [JsonProperty("source")] string source = null)
    {
      EventUtc = eventUtc;
      Level = level;
      Source = source;

      // This null check also covers construction directly in code, where the Json.NET Required
      // rules do not run.
      if (message == null)
        throw new ArgumentNullException(nameof(message));
      Message = message;
    }

    [JsonExtensionData]
    public IDictionary<string, JToken> ExtensionData { get; set; }
  }
}
