/*
 * Marks an upload as identical to an earlier one, carrying only a local time, its own token and
 * that earlier update's token.
 */
namespace Dalrevo.Welnerex.Dtos;

public sealed class WelnerexEntitiesIdentical_UpDto : BaseWelnerexEntities_UpDto
{

  [JsonProperty("localTime")]
  public DateTimeOffset LocalTime { get; }

  [JsonProperty("token")]
  public long Token { get; }

  [JsonProperty("identicalPreviousUpdateToken")]
  public long IdenticalToPreviousUpdateToken { get; }

  [JsonConstructor]
  public WelnerexEntitiesIdentical_UpDto(
    [JsonProperty("localTime")] DateTimeOffset localTime,
    [JsonProperty("token")] long token,
    [JsonProperty("identicalPreviousUpdateToken")] long identicalToPreviousUpdateToken
  )
    : base(identicalToPreviousUpdateToken)
  {
    LocalTime = localTime;
    Token = token;
    // The earlier token also goes to the base constructor, because the base property is
    // JSON-ignored.
    IdenticalToPreviousUpdateToken = identicalToPreviousUpdateToken;
  }

  [JsonExtensionData]
  public IDictionary<string, JToken>? ExtensionData { get; set; }
}
