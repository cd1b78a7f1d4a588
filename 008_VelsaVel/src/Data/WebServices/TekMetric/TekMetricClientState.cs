/*
 * Authentication states of a TekMetric client, including a failed state.
 */
namespace VelsaVel.Data.WebServices.TekMetric;

public enum TekMetricClientState
{
  Unauthenticated,
  Authenticating,
  Authenticated,
  AuthenticationFailed,
}
