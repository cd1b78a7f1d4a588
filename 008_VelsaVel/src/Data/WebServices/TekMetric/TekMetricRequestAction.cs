/*
 * Internal request outcomes: stop, authenticate first, proceed, or wait.
 */
namespace VelsaVel.Data.WebServices.TekMetric;

internal enum TekMetricRequestAction
{
  CannotContinue,
  FirstAuthenticateThenRequest,
  Proceed,
  WaitForAuthentication,
}
