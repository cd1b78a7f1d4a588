/*
 * An error response whose current bearer token is declared non-null by NotNull.
 */
using System.Diagnostics.CodeAnalysis;

namespace VelsaVel.Data.WebServices.ShopMonkey;

public interface IShopMonkeyInvalidAccessTokenResponse : IShopMonkeyErrorResponse
{
  [NotNull]
  string? CurrentBearerToken { get; }
}
