using Dalrevo.Welnerex.Dtos.Internal;

namespace Dalrevo.Welnerex.Dtos;

/// <summary>
/// Represents a human name in a WelneRex message from the client.
/// </summary>
/// <remarks>
/// Initializes a new instance of the <see cref="WelnerexCustomerName_Dto"/> class.
/// </remarks>
/// <param name="title">The value for <see cref="Title"/>.</param>
/// <param name="firstName">The value for <see cref="FirstName"/>.</param>
/// <param name="middle">The value for <see cref="Middle"/>.</param>
/// <param name="lastName">The value for <see cref="LastName"/>.</param>
/// <param name="suffix">The value for <see cref="Suffix"/>.</param>
[method: JsonConstructor]
public sealed class WelnerexCustomerName_Dto(
    [JsonProperty("title")] string? title = null,
    [JsonProperty("firstName")] string? firstName = null,
    [JsonProperty("middle")] string? middle = null,
    [JsonProperty("lastName")] string? lastName = null,
    [JsonProperty("suffix")] string? suffix = null
    )
{
  /// <summary>
  /// Gets the title, as in "Doctor" or "Father".
  /// </summary>
  [JsonProperty("title")]
  public string? Title { get; } = title;

  /// <summary>
  /// Gets the person's "given" or first name.
  /// </summary>
  [JsonProperty("firstName")]
  public string? FirstName { get; } = firstName;

  /// <summary>
  /// Gets the person's middle initial or middle name.
  /// </summary>
  [JsonProperty("middle")]
  public string? Middle { get; } = middle;

  /// <summary>
  /// Gets the person's surname (as in, last name).
  /// </summary>
  [JsonProperty("lastName")]
  public string? LastName { get; } = lastName;

  /// <summary>
  /// Gets a suffix (i.e., "Junior").
  /// </summary>
  [JsonProperty("suffix")]
  public string? Suffix { get; } = suffix;


  /// <summary>
  /// True when any of first, middle or last name is set; a name with only a title or a suffix
  /// counts as not set. This value is computed and is never written to JSON.
  /// </summary>
  [JsonIgnore]
  public bool IsSet =>
    FirstName.IsSet() ||
    Middle.IsSet() ||
    LastName.IsSet();

  [JsonExtensionData]
  public IDictionary<string, JToken>? ExtensionData { get; set; }
}
