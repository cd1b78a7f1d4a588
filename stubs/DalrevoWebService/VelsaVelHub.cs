// Stand-in for the Dalrevo web service's SignalR hub "VelsaVelHub" (ASP.NET Core SignalR, as the client
// DalrevoAncSignalRClient reaches it). On connect it checks the same Authorization as the web service and answers
// DidConnectOK(shopId, shopDbId) or DidNotConnectOK(reason), then sends Ping(token) and keeps the client's Pong.
// NotifyNewPendingData and RequestResend go to the shop's group from the /stub routes (Program.cs).
using Dalrevo.Welnerex.Dtos;
using Dalrevo.Welnerex.SignalR;

using Microsoft.AspNetCore.SignalR;

namespace DalrevoWebService;

public sealed class VelsaVelHub : Hub
{
    private readonly Store store;

    public VelsaVelHub(Store store) => this.store = store;

    public override async Task OnConnectedAsync()
    {
        var authorization = Context.GetHttpContext()?.Request.Headers.Authorization.ToString();
        var reason = this.store.Authorize(authorization, allowCompanyKey: true, out var shop, out var shopDb);
        if (reason != null)
        {
            await Clients.Caller.SendAsync(VelsaVelHubValues.EventNames.DidNotConnectOK, reason);
            Context.Abort();
            return;
        }

        Context.Items[nameof(Shop)] = shop;
        await Groups.AddToGroupAsync(Context.ConnectionId, VelsaVelHubGroupNames.GetShopGroupName(shop.ShopId));
        if (shopDb != null)
            await Groups.AddToGroupAsync(Context.ConnectionId, VelsaVelHubGroupNames.GetShopDbGroupName(new ShopDbId(shopDb.ShopDbId)));
        await Clients.Caller.SendAsync(VelsaVelHubValues.EventNames.DidConnectOK, shop.ShopId, shopDb?.ShopDbId);

        var pingToken = Random.Shared.NextInt64(1, 9007199254740991);
        lock (shop)
            shop.PingsSent.Add(pingToken);
        await Clients.Caller.SendAsync(VelsaVelHubValues.EventNames.Ping, pingToken);
    }

    /// <summary>The client's answer to Ping: kept, with whether it names a token that was sent.</summary>
    public Task Pong(long token, string additionalData)
    {
        if (Context.Items[nameof(Shop)] is Shop shop)
        {
            lock (shop)
            {
                shop.Pongs.Add(new JObject
                {
                    ["token"] = token,
                    ["additionalData"] = additionalData,
                    ["matchesPing"] = shop.PingsSent.Remove(token),
                    ["at"] = DateTimeOffset.UtcNow,
                });
            }
        }
        return Task.CompletedTask;
    }
}
