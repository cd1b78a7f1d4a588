/*
 * Parses text into a ShopMonkey id struct; a true result guarantees that both the text and the
 * value are non-null.
 */
using System.Diagnostics.CodeAnalysis;

namespace VelsaVel.Data.WebServices.ShopMonkey;

public interface IShopMonkeyEntityIdFactory<TId>
  where TId : struct, IShopMonkeyEntityId
{
  bool TryCreate(
    [NotNullWhen(true)] string? text,
    [NotNullWhen(true)] out TId? value);
}
