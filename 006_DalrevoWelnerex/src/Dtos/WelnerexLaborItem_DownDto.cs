/*
 * Immutable Json.NET shape of one labor item in which every field except the id and version is
 * optional and left null when absent, with no argument validated. It also offers a computed
 * PriceDollars and an optional nested forROWriter object.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dalrevo.Welnerex.Dtos
{
  public sealed class WelnerexLaborItem_DownDto
  {
    /// <summary>
    /// Every optional parameter defaults to null, so a partial object holding only
    /// welnerexLaborItemId and welnerexLaborItemVersion still deserializes. Absent id or version
    /// keys arrive as 0.
    /// </summary>
    [JsonConstructor]
    public WelnerexLaborItem_DownDto(
      [JsonProperty("welnerexLaborItemId")] int welnerexLaborItemId,
      [JsonProperty("welnerexLaborItemVersion")] long welnerexLaborItemVersion,
      [JsonProperty("text")] string text = null,
      [JsonProperty("sold")] LaborItemSoldStatus? sold = null,
      [JsonProperty("priceCents")] int? priceCents = null,
      [JsonProperty("timeHours")] decimal? timeHours = null,
      [JsonProperty("forROWriter")] WelnerexLaborItem_ROWriter_DownDto forROWriter = null
      )
    {
      WelnerexLaborItemId = welnerexLaborItemId;
      WelnerexLaborItemVersion = welnerexLaborItemVersion;
      Text = text;
      Sold = sold;
      PriceCents = priceCents;
      TimeHours = timeHours;
      ForROWriter = forROWriter;
    }

    [JsonExtensionData]
    public IDictionary<string, JToken> ExtensionData { get; set; }


    [JsonProperty("welnerexLaborItemId")]
    public int WelnerexLaborItemId { get; }

    [JsonProperty("welnerexLaborItemVersion")]
    public long WelnerexLaborItemVersion { get; }

    [JsonProperty("text")]
    public string Text { get; }

    /// <summary>
    /// Not mandatory (therefore nullable); no default is applied.
    /// </summary>
    [JsonProperty("sold")]
    public LaborItemSoldStatus? Sold { get; }

    [JsonProperty("priceCents")]
    public int? PriceCents { get; }

    [JsonProperty("timeHours")]
    public decimal? TimeHours { get; }

    /// <summary>
    /// [JsonIgnore] keeps PriceDollars out of the JSON.
    /// WelnerexNumericExtensions.FromIntegerCentsToDecimalDollars recomputes it from PriceCents on
    /// each read, so nothing separate is stored that could drift from PriceCents.
    /// </summary>
    [JsonIgnore]    
    public decimal? PriceDollars
    {
      get
      {
        return WelnerexNumericExtensions.FromIntegerCentsToDecimalDollars(PriceCents);
      }
    }

    [JsonProperty("forROWriter")]
    public WelnerexLaborItem_ROWriter_DownDto ForROWriter { get; }
  }
}
