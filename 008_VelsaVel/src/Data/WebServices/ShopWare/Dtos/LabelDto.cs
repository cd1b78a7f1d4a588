using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;
using JsonPropertyAttribute = Newtonsoft.Json.JsonPropertyAttribute;

namespace VelsaVel.Data.WebServices.ShopWare.Dtos {
  /// <summary>
  /// Display label with text and a color hex code, both kept as raw strings and null when absent.
  /// </summary>
  public class LabelDto {
    [JsonConstructor]
    public LabelDto([JsonProperty("text")] string text,
      [JsonProperty("color_code")] string colorCode) {
      Text = text;
      ColorCode = colorCode;
    }

    /// <summary>
    /// The text of the label
    /// </summary>
    [JsonProperty("text")]
    public string Text { get; }

    /// <summary>
    /// the color hex code
    /// </summary>
    [JsonProperty("color_code")]
    public string ColorCode { get; }
  }
}
