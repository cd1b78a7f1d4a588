using Dalrevo.Welnerex.Dtos.Internal;

namespace Dalrevo.Welnerex.Dtos;

/// <summary>
/// Represents a phone number included in a WelneRex message.
/// </summary>
public sealed class WelnerexCustomerPhoneNumber_UpDto
{
  /// <summary>
  /// A shared empty array, so every failure result is an empty list and never null.
  /// </summary>
  private static IReadOnlyList<WelnerexCustomerPhoneNumber_UpDto> Empty => Array.Empty<WelnerexCustomerPhoneNumber_UpDto>();

  /// <summary>
  /// Attempts to create a <see cref="WelnerexCustomerPhoneNumber_UpDto"/> object based
  /// on the given parameters, returning a collection holding the object if valid, or an empty collection instead.
  /// </summary>
  /// <param name="phoneNumber">Value for <see cref="Value"/> property.</param>
  /// <param name="kind">Value for <see cref="Kind"/> property.</param>
  /// <param name="label">Value for <see cref="Label"/> property.</param>
  /// <returns>A "set" collection of elements, but never <see langword="null"/>.</returns>
  public static IReadOnlyList<WelnerexCustomerPhoneNumber_UpDto> TryCreateOne(string? phoneNumber, string? kind = null, string? label = null)
  {
    // This overload returns a list holding at most one element. That lets a caller pass the result
    // straight into WelnerexCustomer_UpDto's phones argument.
    if (phoneNumber.IsSet())
    {
      return [new WelnerexCustomerPhoneNumber_UpDto(
        value: phoneNumber.Trim(),
        label: label.NormalizeAndTrim(),
        kind: kind.NormalizeAndTrim()
        )];
    }

    return Empty;
  }

  /// <summary>
  /// Attempts to create a sequence of one or more <see cref="WelnerexCustomerPhoneNumber_UpDto"/> objects, 
  /// returning an empty collection if there are no valid elements in <paramref name="phoneNumbers"/>.
  /// </summary>
  /// <param name="phoneNumbers">Collection of phone numbers (as strings).</param>
  /// <returns>A "set" collection of elements, but never <see langword="null"/>.</returns>
  public static IReadOnlyList<WelnerexCustomerPhoneNumber_UpDto> TryCreateMany(params string[]? phoneNumbers)
  {
    if (phoneNumbers is null) { return Empty; }
    if (phoneNumbers.Length == 0) { return Empty; }

    var list = new List<WelnerexCustomerPhoneNumber_UpDto>(phoneNumbers.Length);
    foreach(var num in phoneNumbers)
    {
      // Whitespace-only or null entries are skipped, and surviving numbers are trimmed. Label and
      // kind stay null in this overload.
      if (num.IsSet()) {
        list.Add(new WelnerexCustomerPhoneNumber_UpDto(num.Trim()));
      }
    }

    // The list is returned directly, typed as IReadOnlyList; a caller could still cast it back to
    // List and modify it.
    if (list.Count > 0) { return list; }

    return Empty;
  }

  /// <summary>
  /// Attempts to create a sequence of one or more <see cref="WelnerexCustomerPhoneNumber_UpDto"/> objects, 
  /// returning an empty collection if there are no valid elements in <paramref name="phoneNumbers"/>.
  /// </summary>
  /// <param name="phoneNumbers">
  /// Collection of tuples, each containing a phone number (as a string),
  /// and optionally a label and type.
  /// </param>
  /// <returns>A "set" collection of elements, but never <see langword="null"/>.</returns>
  public static IReadOnlyList<WelnerexCustomerPhoneNumber_UpDto> TryCreateMany(params (string? phoneNumber, string? kind, string? label)[]? phoneNumbers)
  {
    if (phoneNumbers is null) { return Empty; }
    if (phoneNumbers.Length == 0) { return Empty; }

    var list = new List<WelnerexCustomerPhoneNumber_UpDto>(phoneNumbers.Length);
    foreach (var t in phoneNumbers)
    {
      // The tuple overload checks the number but stores it without trimming, unlike the other
      // factories.
      if (t.phoneNumber.IsSet())
      {
        list.Add(new WelnerexCustomerPhoneNumber_UpDto(
          value: t.phoneNumber,
          label: t.label.NormalizeAndTrim(),
          kind: t.kind.NormalizeAndTrim()
          ));
      }
    }

    if (list.Count > 0) { return list; }

    return Empty;
  }

  /// <summary>
  /// Attempts to create an instance of <see cref="WelnerexCustomerPhoneNumber_UpDto"/>, returning 
  /// <see langword="null"/> instead if <paramref name="value"/> is invalid.
  /// </summary>
  /// <param name="value">Value to use for <see cref="Value"/>.</param>
  /// <param name="label">Value to use for <see cref="Label"/>. May be <see langword="null"/>.</param>
  /// <param name="kind">Value to use for <see cref="Kind"/>. May be <see langword="null"/>.</param>
  public static WelnerexCustomerPhoneNumber_UpDto? TryCreate(string? value, string? label = null, string? kind = null)
  {
    // This check uses string.IsNullOrWhiteSpace directly rather than IsSet, and null is returned
    // instead of throwing.
    if (!string.IsNullOrWhiteSpace(value))
    {
      return new WelnerexCustomerPhoneNumber_UpDto(value: value.Trim(), label: label.NormalizeAndTrim(), kind: kind.NormalizeAndTrim());
    }

    return null;
  }


  /// <summary>
  /// Gets the phone number.
  /// </summary>
  [Required(AllowEmptyStrings = false)]
  [StringLength(128, MinimumLength = 1)]
  [JsonProperty("value")]
  public string Value { get; }

  /// <summary>
  /// Gets the user-defined label for the phone number.
  /// </summary>
  [JsonProperty("label")]
  public string? Label { get; }

  /// <summary>
  /// Gets the kind of phone number.
  /// </summary>
  [JsonProperty("kind")]
  public string? Kind { get; }

  /// <summary>
  /// Initializes a new instance of the <see cref="WelnerexCustomerPhoneNumber_UpDto"/> class.
  /// </summary>
  /// <param name="value">Value to use for <see cref="Value"/>.</param>
  /// <param name="label">Value to use for <see cref="Label"/>. May be <see langword="null"/>.</param>
  /// <param name="kind">Value to use for <see cref="Kind"/>. May be <see langword="null"/>.</param>
  [JsonConstructor]
  public WelnerexCustomerPhoneNumber_UpDto(
    [JsonProperty("value")] string value,
    [JsonProperty("label")] string? label = null,
    [JsonProperty("kind")] string? kind = null)
  {
    // Only null is rejected; the [Required] and length attributes apply only under DataAnnotations
    // validation.
    Value = value ?? throw new ArgumentNullException(nameof(value));
    Label = label;
    Kind = kind;
  }

  [JsonExtensionData]
  public IDictionary<string, JToken>? ExtensionData { get; set; }
}
