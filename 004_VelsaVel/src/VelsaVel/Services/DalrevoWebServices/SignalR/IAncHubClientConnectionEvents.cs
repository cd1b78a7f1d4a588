/*
 * Declares callbacks for a hub connection's closing, reconnecting, reconnection and connect
 * errors, the last with the delay before retrying.
 */
using System;
using System.Threading.Tasks;

namespace VelsaVel.Services.DalrevoWebServices.SignalR
{
    public interface IAncHubClientConnectionEvents
    {
        Task OnClosedAsync(Exception exception);

        Task OnReconnectedAsync(string str);

        Task OnReconnectingAsync(Exception exception);

        void OnConnectError(Exception ex, TimeSpan retryIn);
    }
}
