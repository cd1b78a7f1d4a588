/*
 * Declares synchronous callbacks a hub client raises about its connection: transitions between
 * VelsaVelHubClientConnectionState values with hub URL and transport name, received JSON, errors,
 * connect retries and slowness.
 */
using System;
using Newtonsoft.Json.Linq;

namespace VelsaVel.Services.DalrevoWebServices.SignalR
{
    public interface IVelsaVelHubClientConnectionEvents
    {
        void OnReconnected();

        void OnReconnecting();

        void OnClosed();

        void OnStateChange(string hubUrl, string transportName, VelsaVelHubClientConnectionState oldState, VelsaVelHubClientConnectionState newState);

        void OnMessageReceived(JToken json);

        void OnError(Exception ex);

        void OnConnectError(Exception ex, TimeSpan retryIn);

        void OnConnectionSlow();
    }
}
