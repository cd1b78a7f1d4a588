namespace Dalrevo.Welnerex.Dtos;

/// <summary>
/// Represents a customer sent to the server in a welnerex message.
/// </summary>
public sealed class WelnerexCustomer_UpDto
{
  /// <summary>
  /// Gets a human name of the customer, if the customer is a human.
  /// Not set if the customer is an organization or a business.
  /// </summary>
  [JsonProperty("personalName")]
  public WelnerexCustomerName_Dto? PersonalName { get; }

  /// <summary>
  /// Gets the name of the business or organization, if the customer is a business or an organization.
  /// Not set if the customer is a human.
  /// </summary>
  /// <seealso cref="PersonalName" />
  [JsonProperty("businessName")]
  public string? BusinessName { get; }

  /// <summary>
  /// Gets a preferred way of referring to this person/business when writing
  /// letters to them.
  /// </summary>
  [JsonProperty("fileAs")]
  public string? FileAs { get; }
  
  /// <summary>
  /// Gets the collection of the customer's addresses, if any.
  /// </summary>
  [JsonProperty("street")]
  public IReadOnlyList<WelnerexCustomerStreetAddress_UpDto>? Addresses { get; }

  /// <summary>
  /// Gets the collection of the customer's phone numbers, if any.
  /// </summary>
  [JsonProperty("phones")]
  public IReadOnlyList<WelnerexCustomerPhoneNumber_UpDto>? Phones { get; }

  /// <summary>
  /// Gets the collection of the customer's email addresses, if any.
  /// </summary>
  [JsonProperty("emails")]
  public IReadOnlyList<WelnerexCustomerEmailAddress_UpDto>? Emails { get; }

    /// <summary>
    /// Legacy record details for this customer, serialized under the "fromROWriter" key; null when
    /// the customer has none.
    /// </summary>
    [JsonProperty("fromROWriter")]
    public WelnerexCustomer_ROWriter_UpDto? FromROWriter { get; }

    /// <summary>
    /// Initializes a new instance of the <see cref="WelnerexCustomer_UpDto"/>.
    /// </summary>
    [JsonConstructor]
    public WelnerexCustomer_UpDto(
    [JsonProperty("personalName")] WelnerexCustomerName_Dto? personalName = null,
    [JsonProperty("businessName")] string? businessName = null,
    [JsonProperty("fileAs")] string? fileAs = null,
    [JsonProperty("street")] IReadOnlyList<WelnerexCustomerStreetAddress_UpDto>? addresses = null,
    [JsonProperty("phones")] IReadOnlyList<WelnerexCustomerPhoneNumber_UpDto>? phones = null,
        [JsonProperty("emails")] IReadOnlyList<WelnerexCustomerEmailAddress_UpDto>? emails = null,
        [JsonProperty("fromROWriter")] WelnerexCustomer_ROWriter_UpDto? fromROWriter = null)
  {
    this.PersonalName = personalName;
    this.BusinessName = businessName;
    this.FileAs = fileAs;
    this.Addresses = addresses;
    this.Phones = phones;
    this.Emails = emails;
        this.FromROWriter = fromROWriter;

    // The three null-entry checks run after the properties are assigned, so an instance is never
    // returned with a null element, because the exception aborts construction. A null collection
    // is allowed and means "none"; only null items inside one are rejected.
    if (addresses is not null)
    {
      const string message = "Collection cannot contain null entries, but at least 1 null was encountered in this parameter argument.";
      if (addresses.Any(i => i is null)) { throw new ArgumentException(message, nameof(addresses)); }
    }

    if (phones is not null)
    {
      const string message = "Collection cannot contain null entries, but at least 1 null was encountered in this parameter argument.";
      if (phones.Any(i => i is null)) { throw new ArgumentException(message, nameof(phones)); }
    }

    if (emails is not null)
    {
      const string message = "Collection cannot contain null entries, but at least 1 null was encountered in this parameter argument.";
      if (emails.Any(i => i is null)) { throw new ArgumentException(message, nameof(emails)); }
    }
  }

  /// <summary>
  /// Receives any JSON members this type does not map, so unknown fields survive a deserialize and
  /// re-serialize round trip instead of being dropped.
  /// </summary>
  [JsonExtensionData]
  public IDictionary<string, JToken>? ExtensionData { get; set; }
}
