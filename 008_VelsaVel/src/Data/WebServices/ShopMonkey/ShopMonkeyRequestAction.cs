/*
 * Internal request outcomes: stop, authenticate first, proceed, or wait.
 */
namespace VelsaVel.Data.WebServices.ShopMonkey;

internal enum ShopMonkeyRequestAction
{
  CannotContinue,
  FirstAuthenticateThenRequest,
  Proceed,
  WaitForAuthentication,
}
