/*
 * Outcome of expiring a TekMetric token: not found, already expired, or now expired.
 */
namespace VelsaVel.Data.WebServices.TekMetric;

enum ExpireTokenResult
{
  TokenNotFound,
  TokenAlreadyExpired,
  TokenNowExpired,
}
