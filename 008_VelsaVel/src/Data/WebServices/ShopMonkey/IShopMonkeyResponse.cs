namespace VelsaVel.Data.WebServices.ShopMonkey;

/// <summary>
/// Marks every kind of <see cref="ShopMonkeyResponse{TExpected}"/>.
/// </summary>
public interface IShopMonkeyResponse
{
}

public interface IShopMonkeySuccessResponse : IShopMonkeyResponse
{
}

public interface IShopMonkeyErrorResponse : IShopMonkeyResponse
{
}
