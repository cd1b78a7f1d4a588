using System.Diagnostics.CodeAnalysis;
using Dalrevo.Welnerex.Dtos.Internal;

namespace Dalrevo.Welnerex.Dtos;

/// <summary>
/// Represents an email address included in a WelneRex message,
/// most frequently in a "customer save" update.
/// </summary>
public sealed class WelnerexCustomerEmailAddress_UpDto
{
  /// <summary>
  /// A shared empty array, so every "nothing usable" result is an empty list rather than null and
  /// allocates nothing.
  /// </summary>
  private static IReadOnlyList<WelnerexCustomerEmailAddress_UpDto> Empty => Array.Empty<WelnerexCustomerEmailAddress_UpDto>();

  /// <summary>
  /// Validate that a string looks somewhat like an email address. This doesn't validate that the
  /// string is a valid email address, but rather that it looks like one.
  /// </summary>
  /// <param name="value">The string to check.</param>
  /// <returns><see langword="true"/> if the string looks like an email address; otherwise <see langword="false"/>.</returns>
  public static bool IsLikelyAnEmailAddress([NotNullWhen(true)] string? value)
  {
    // Null, empty and whitespace-only input fail here, which lets the [NotNullWhen(true)] contract
    // hold for callers.
    if (!string.IsNullOrWhiteSpace(value))
    {
      const char at = '@';
      var i = value.IndexOf(at);
      // The '@' must exist and cannot be the first character; "@x.com" gives i = 0 and is
      // rejected.
      if (i <= 0) return false;

      const char dot = '.';
      var j = value.LastIndexOf(dot);
      if (j <= i) return false;

      return true;
    }

    return false;
  }

  /// <summary>
  /// Try to create a collection of <see cref="WelnerexCustomerEmailAddress_UpDto"/>, based on the given input.
  /// </summary>
  /// <remarks>
  /// Using <paramref name="emailAddressess"/> as input, each element in the collection
  /// is then validated using <see cref="IsLikelyAnEmailAddress(string?)"/>.
  /// If any string is valid, then it will be included in the result. If all strings
  /// produce invalid results, then an empty collection is returned.
  /// To create collections of <see cref="WelnerexCustomerEmailAddress_UpDto"/> without
  /// checking for validity beforehand, then use the constructor directly.
  /// 
  /// To see if "maybe" any values were created from the given strings, then simply
  /// check to see if the returned collection is empty.
  /// </remarks>
  /// <param name="emailAddressess">An array of string values to examine.</param>
  /// <returns>
  /// A collection of <see cref="WelnerexCustomerEmailAddress_UpDto"/>.
  /// If no valid values are identified, then an empty collection is returned.
  /// </returns>
  public static IReadOnlyList<WelnerexCustomerEmailAddress_UpDto> TryCreateMany(params (string value, string? label)[]? emailAddressess)
  {
    // Covers both a null params array and a call with no arguments.
    if (emailAddressess is null || emailAddressess.Length == 0)
    {
      return Empty;
    }

    var list = new List<WelnerexCustomerEmailAddress_UpDto>(emailAddressess.Length);

    // Entries that fail the shape check are silently skipped, not reported. Duplicates are kept,
    // and the order of the valid inputs is preserved.
    foreach (var (value, label) in emailAddressess)
    {
      if (IsLikelyAnEmailAddress(value))
      {
        // Only the stored values are trimmed; the check above ran on the untrimmed string. This
        // overload trims the label but does not normalize it, unlike TryCreate.
        list.Add(new WelnerexCustomerEmailAddress_UpDto(address: value.Trim(), label: label?.Trim()));
      }
    }

    // Returns the shared empty instance rather than the allocated but unused list.
    if (list.Count <= 0) { return Empty; }

    IReadOnlyList<WelnerexCustomerEmailAddress_UpDto> result = list;
    return result;
  }

  /// <summary>
  /// Try to create a collection of <see cref="WelnerexCustomerEmailAddress_UpDto"/>, based on the given input.
  /// </summary>
  /// <remarks>
  /// Using <paramref name="emailAddressess"/> as input, each element in the collection
  /// is then validated using <see cref="IsLikelyAnEmailAddress(string?)"/>.
  /// If any string is valid, then it will be included in the result. If all strings
  /// produce invalid results, then an empty collection is returned.
  /// To create collections of <see cref="WelnerexCustomerEmailAddress_UpDto"/> without
  /// checking for validity beforehand, then use the constructor directly.
  /// 
  /// To see if "maybe" any values were created from the given strings, then simply
  /// check to see if the returned collection is empty.
  /// </remarks>
  /// <param name="emailAddressess">An array of string values to examine.</param>
  /// <returns>
  /// A collection of <see cref="WelnerexCustomerEmailAddress_UpDto"/>.
  /// If no valid values are identified, then an empty collection is returned.
  /// </returns>
  public static IReadOnlyList<WelnerexCustomerEmailAddress_UpDto> TryCreateMany(params string[]? emailAddressess)
  {
    if (emailAddressess is null || emailAddressess.Length == 0)
    {
      return Empty;
    }

    var list = new List<WelnerexCustomerEmailAddress_UpDto>(emailAddressess.Length);

    // The same filtering as the tuple overload, but every label is null.
    foreach (var value in emailAddressess)
    {
      if (IsLikelyAnEmailAddress(value))
      {
        list.Add(new WelnerexCustomerEmailAddress_UpDto(address: value.Trim(), label: null));
      }
    }

    if (list.Count <= 0) { return Empty; }

    IReadOnlyList<WelnerexCustomerEmailAddress_UpDto> result = list;
    return result;
  }

  /// <summary>
  /// Gets a value indicating if <paramref name="address"/> looks like an email address,
  /// and if so, creates an instance of <see cref="WelnerexCustomerEmailAddress_UpDto"/> using
  /// the value.
  /// This useful if you want to conditionally create a value, rather than checking
  /// to make sure it is ok (as the constructor does).
  /// </summary>
  /// <param name="address">The value to determine if an email address.</param>
  /// <param name="label">Optional value for <see cref="Label"/>.</param>
  /// <returns>
  /// A new instance of <see cref="WelnerexCustomerEmailAddress_UpDto"/> if
  /// the given <paramref name="address"/> looks like an email address; otherwise <see langword="null"/>.
  /// </returns>
  public static WelnerexCustomerEmailAddress_UpDto? TryCreate(string? address, string? label = null)
  {
    // Unlike the constructor, a missing or malformed address gives null here instead of an
    // exception.
    if (IsLikelyAnEmailAddress(address))
    {
      return new WelnerexCustomerEmailAddress_UpDto(
        address.Trim(),
        label: label.NormalizeAndTrim()
        );
    }

    return null;
  }

  /// <summary>
  /// Gets the user's label (i.e., "Work" in a work email address).
  /// </summary>
  [JsonProperty("label")]
  public string? Label { get; }

  /// <summary>
  /// Gets the email address.
  /// </summary>
  [RequireNonemptyString]
  [StringLength(128, MinimumLength = 1)]
  [JsonProperty("value")]
  public string Address { get; }

  /// <summary>
  /// Initializes a new instance of the <see cref="WelnerexCustomerEmailAddress_UpDto"/> class.
  /// </summary>
  [JsonConstructor]
  public WelnerexCustomerEmailAddress_UpDto(
    [JsonProperty("value")] string address,
    [JsonProperty("label")] string? label = null)
  {
    Label = label;
    // The constructor checks only for null, so empty or malformed addresses are accepted here;
    // [RequireNonemptyString] and the 1 to 128 length are enforced only where these attributes are
    // validated.
    Address = address ?? throw new ArgumentNullException(nameof(address));
  }

  [JsonExtensionData]
  public IDictionary<string, JToken>? ExtensionData { get; set; }
}
