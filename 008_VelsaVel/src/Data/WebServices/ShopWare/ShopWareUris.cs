using System;

namespace VelsaVel.Data.WebServices.ShopWare;

/// <summary>
/// The ShopWare API origins; the connection string's 'sandbox' setting picks Sandbox, otherwise Production is used.
/// Request paths ("api/v1/...") are resolved against these.
/// </summary>
public static class ShopWareUris
{
    public static Uri Production { get; } = new Uri("https://api.shop-ware.com/");

    public static Uri Sandbox { get; } = new Uri("https://sandbox.shop-ware.com/");
}
