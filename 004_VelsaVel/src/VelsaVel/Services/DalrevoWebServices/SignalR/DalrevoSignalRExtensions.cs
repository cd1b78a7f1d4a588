/*
 * Creates SignalR client hub connections, optionally from a config whose company key is added as
 * an Authorization header.
 */
using VelsaVel.Services;
using System;

namespace VelsaVel.Services.DalrevoWebServices.SignalR
{
    public static class DalrevoSignalRExtensions
    {
        [CLSCompliant(false)]
        public static Microsoft.AspNet.SignalR.Client.HubConnection CreateDalrevoHubConnection(this ISignalRClientConfig cfg)
        {
            if (cfg is null)
                throw new ArgumentNullException(nameof(cfg));

            var connection = CreateHubConnection(cfg.HubConnectionUri, cfg.UseDefaultUriPath);
            var headers = connection.Headers;
            // The header value is the scheme word, one space, then the key; it sits in the
            // connection's Headers collection, which the client sends with its requests.
            headers.Add("Authorization", "HorriblyInsecure " + cfg.DalrevoCompanyKey);
            return connection;
        }

        [CLSCompliant(false)]
        public static Microsoft.AspNet.SignalR.Client.HubConnection CreateHubConnection(Uri hubUri, bool useDefaultUriPath)
        {
            if (hubUri == null)
                throw new ArgumentNullException(nameof(hubUri));

            var hubUrl = hubUri.ToString();
            // When useDefaultUriPath is true, the two-argument constructor lets the library append
            // its default path to the URL; otherwise the URL is used exactly as given.
            return useDefaultUriPath ? new Microsoft.AspNet.SignalR.Client.HubConnection(hubUrl, true) : new Microsoft.AspNet.SignalR.Client.HubConnection(hubUrl);
        }
    }
}
