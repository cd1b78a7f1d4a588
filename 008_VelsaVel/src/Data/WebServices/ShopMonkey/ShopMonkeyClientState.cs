/*
 * Authentication states of a ShopMonkey client, including a failed state.
 */
namespace VelsaVel.Data.WebServices.ShopMonkey;

public enum ShopMonkeyClientState
{
  Unauthenticated,
  Authenticating,
  Authenticated,
  AuthenticationFailed,
}
