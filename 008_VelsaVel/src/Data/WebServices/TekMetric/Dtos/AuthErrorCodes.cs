/*
 * Error code strings spelled as in OAuth 2.0, for matching TekMetric authentication failures.
 */
namespace VelsaVel.Data.WebServices.TekMetric.Dtos;

public static class AuthErrorCodes
{
  public const string InvalidToken = "invalid_token";
  public const string InsufficientScope = "insufficient_scope";
  public const string InvalidClient = "invalid_client";
}
