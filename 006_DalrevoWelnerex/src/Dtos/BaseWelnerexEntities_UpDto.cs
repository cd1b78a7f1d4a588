/*
 * Gives both upload kinds, a full WelnerexEntities_UpDto and a WelnerexEntitiesIdentical_UpDto,
 * one base holding an optional previous-update token, and lets callers branch on which kind they
 * hold through IsIdentical.
 */
using System.Diagnostics.CodeAnalysis;

namespace Dalrevo.Welnerex.Dtos;

[JsonConverter(typeof(BaseWelnerexEntitiesJsonConverter))]
public abstract class BaseWelnerexEntities_UpDto
{
  /// <summary>
  /// Initializes a new instance of the <see cref="BaseWelnerexEntities_UpDto"/> class.
  /// </summary>
  protected BaseWelnerexEntities_UpDto(long? maybeIdenticalToPrevUpdToken)
  {
    MaybeIdenticalToPreviousUpdateToken = maybeIdenticalToPrevUpdToken;
  }

  /// <summary>
  /// Left out of JSON here; the identical subclass serializes the same value under its own property
  /// name.
  /// </summary>
  [JsonIgnore]
  public long? MaybeIdenticalToPreviousUpdateToken { get; }

  public bool IsIdentical(
    [NotNullWhen(true)] out WelnerexEntitiesIdentical_UpDto? isIdentical,
    [NotNullWhen(false)] out WelnerexEntities_UpDto? update
  )
  {
    if (this is WelnerexEntitiesIdentical_UpDto ih) { isIdentical = ih; update = null; return true; }
    if (this is WelnerexEntities_UpDto uh) { isIdentical = null; update = uh; return false; }

    throw new InvalidOperationException("Unexpected subclass type: " + GetType().FullName);
  }
}
