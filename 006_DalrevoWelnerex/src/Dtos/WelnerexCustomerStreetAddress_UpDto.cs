using Dalrevo.Welnerex.Dtos.Internal;

namespace Dalrevo.Welnerex.Dtos;

/// <summary>
/// Represents a street address POCO used in WelneRex messages.
/// </summary>
public sealed class WelnerexCustomerStreetAddress_UpDto
{
  /// <summary>
  /// Attempts to create a <see cref="WelnerexCustomerStreetAddress_UpDto"/> object based on the given
  /// parameter values.
  /// </summary>
  /// <param name="line1"><inheritdoc cref="Line1" path="/summary"/></param>
  /// <param name="line2"><inheritdoc cref="Line2" path="/summary"/></param>
  /// <param name="city"><inheritdoc cref="City" path="/summary"/></param>
  /// <param name="subdivision"><inheritdoc cref="Subdivision" path="/summary"/></param>
  /// <param name="postalCode"><inheritdoc cref="PostalCode" path="/summary"/></param>
  /// <param name="country"><inheritdoc cref="Country" path="/summary"/></param>
  /// <param name="kind">Optional value for <see cref="Kind"/>.</param>
  /// <param name="label">Optional value for <see cref="Label"/>.</param>
  /// <returns>
  /// A new instance of <see cref="WelnerexCustomerStreetAddress_UpDto"/> with the
  /// given values, but only if at least one of the following parameters was <see cref="DalrevoWelnerexStringExtensions.IsSet(string?, bool)">set</see>:
  /// <para><paramref name="line1"/>;</para>
  /// <para><paramref name="line2"/>; or</para>
  /// <para><paramref name="city"/>.</para>
  /// <para>Otherwise, returns <see langword="null"/>.</para>
  /// </returns>
  /// <remarks>
  /// This can be helpful if you do not want to "double validate" a string before creating
  /// an instance of <see cref="WelnerexCustomerStreetAddress_UpDto"/> (<see cref="DalrevoWelnerexStringExtensions.NormalizeAndTrim(string?)">normalization</see> and
  /// auto-trimming of the input strings will still be performed).
  /// 
  /// Wherever possible, each string is <see cref="DalrevoWelnerexStringExtensions.NormalizeAndTrim(string?)">normalized and trimmed</see>,
  /// in <b>all</b> cases, both the create new instance if success and returning null for failures.
  /// </remarks>
  public static WelnerexCustomerStreetAddress_UpDto? TryCreate(
    string? line1,
    string? line2,
    string? city,
    string? subdivision,
    string? postalCode,
    string? country,
    string? kind = null,
    string? label = null)
  {
    // Every input is normalized and trimmed first, so the IsSet check below sees the cleaned
    // values. A string that is only whitespace becomes unset and cannot by itself make an address.
    line1 = line1.NormalizeAndTrim();
    line2 = line2.NormalizeAndTrim();
    city = city.NormalizeAndTrim();
    subdivision = subdivision.NormalizeAndTrim();
    postalCode = postalCode.NormalizeAndTrim();
    country = country.NormalizeAndTrim();
    kind = kind.NormalizeAndTrim();
    label = label.NormalizeAndTrim();

    // An address needs line1, line2 or city. Subdivision, postal code or country alone, for
    // example just a postal code, returns null.
    if (line1.IsSet() || line2.IsSet() || city.IsSet())
    {
      return new WelnerexCustomerStreetAddress_UpDto(
        kind: kind,
        label: label,
        line1: line1,
        line2: line2,
        city: city,
        subdivision: subdivision,
        postalCode: postalCode,
        country: country
        );
    }

    return null;
  }

  /// <summary>
  /// Gets the type of address, if defined by the customer.
  /// For example, some customers define addresses as "Home" or "Business", but this is a user defined thing
  /// and therefore can be nearly anything.
  /// </summary>
  [JsonProperty("kind")]
  public string? Kind { get; }

  /// <summary>
  /// Gets a user-defined friendly name for the address.
  /// </summary>
  [JsonProperty("label")]
  public string? Label { get; }

  ///<summary>Gets the first line of the street address.</summary>
  [JsonProperty("line1")]
  public string? Line1 { get; }

  /// <summary>Gets the second line of the street address.</summary>
  [JsonProperty("line2")]
  public string? Line2 { get; }

  /// <summary>Gets the city.</summary>
  [JsonProperty("city")]
  public string? City { get; }

  /// <summary>
  /// Gets the "subdivision" (department/area/state/etc.) of the address.
  /// </summary>
  [JsonProperty("subdivision")]
  public string? Subdivision { get; }

  /// <summary>
  /// Gets the postal code.
  /// </summary>
  [JsonProperty("postalCode")]
  public string? PostalCode { get; }

  /// <summary>
  /// Gets the country.
  /// </summary>
  [JsonProperty("country")]
  public string? Country { get; }
  
  /// <summary>
  /// Uses the same rule as TryCreate, so an instance built directly through the constructor can be
  /// tested afterwards. It is not serialized.
  /// </summary>
  [JsonIgnore]
  public bool IsSet =>
    Line1.IsSet() || Line2.IsSet() || City.IsSet();

  /// <summary>
  /// Initializes a new instance of the <see cref="WelnerexCustomerStreetAddress_UpDto"/>.
  /// </summary>
  /// <param name="kind">Value for the <see cref="Kind"/> property.</param>
  /// <param name="label">Value for the <see cref="Label"/> property.</param>
  /// <param name="line1">Value for the <see cref="Line1"/> property.</param>
  /// <param name="line2">Value for the <see cref="Line2"/> property.</param>
  /// <param name="city">Value for the <see cref="City"/> property.</param>
  /// <param name="subdivision">Value for the <see cref="Subdivision"/> property.</param>
  /// <param name="postalCode">Value for the <see cref="PostalCode"/> property.</param>
  /// <param name="country">Value for the <see cref="Country"/> property.</param>
  [JsonConstructor]
  public WelnerexCustomerStreetAddress_UpDto(
    [JsonProperty("kind")] string? kind = null,
    [JsonProperty("label")] string? label = null,
    [JsonProperty("line1")] string? line1 = null,
    [JsonProperty("line2")] string? line2 = null,
    [JsonProperty("city")] string? city = null,
    [JsonProperty("subdivision")] string? subdivision = null,
    [JsonProperty("postalCode")] string? postalCode = null,
    [JsonProperty("country")] string? country = null
    )
  {
    Kind = kind;
    Label = label;
    Line1 = line1;
    Line2 = line2;
    City = city;
    Subdivision = subdivision;
    PostalCode = postalCode;
    Country = country;
  }

  [JsonExtensionData]
  public IDictionary<string, JToken>? ExtensionData { get; set; }
}
