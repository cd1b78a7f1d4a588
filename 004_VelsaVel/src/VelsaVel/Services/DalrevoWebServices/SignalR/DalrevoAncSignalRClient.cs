/*
 * Wraps an ASP.NET Core SignalR hub connection as an `ISignalRClient` that receives server calls
 * and sends a pong back. The constructor builds the connection and routes five named server
 * messages to an `IVelsaVelHubClient`. It also forwards the close, reconnecting and reconnected
 * events to an `IAncHubClientConnectionEvents`. `StartAsync` must be called to connect: it retries
 * the first connect itself, with a growing delay. After a connection has been lost, the built-in
 * automatic reconnect takes over using a fixed 30-second policy. `DisposeAsync` removes the
 * handlers and then disposes the connection; after that, `StartAsync` throws.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

using ExhaustiveMatching;

using Microsoft.AspNetCore.Http.Connections.Client;
using Microsoft.AspNetCore.SignalR.Client;

using VelsaVel.Config;
using VelsaVel.Data;
using Dalrevo.Welnerex.SignalR;

namespace VelsaVel.Services.DalrevoWebServices.SignalR {
    /// <summary>
    /// Builds the connection but does not start it. Callers must run `StartAsync` and, when done,
    /// `DisposeAsync`.
    /// </summary>
    public sealed class DalrevoAncSignalRClient : IAsyncDisposable, ISignalRClient
    {
        private readonly HubConnection hubConnection;
        private readonly IAncHubClientConnectionEvents connectionEvents;
        private readonly ISignalRAuthHack authHack;
        /// <summary>
        /// Set only in `DisposeAsync` and read by `StartAsync` and `DisposeAsync`. `StopAsync`
        /// ignores it.
        /// </summary>
        private bool isDisposed = false;

        /// <summary>
        /// Each of these undoes one `On` registration. `DisposeAsync` disposes them before the
        /// connection itself.
        /// </summary>
        private readonly IDisposable onDidConnectOK;
        private readonly IDisposable onDidNotConnectOK;
        private readonly IDisposable onPing;
        private readonly IDisposable onNotifyNewPendingData;
        private readonly IDisposable onRequestResend;

        public DalrevoAncSignalRClient(
            ISignalRClientConfig signalRConfig,
            EffectiveConfig effectiveConfig,
            IDataSourceSignalRHttpRequestOptions? httpRequestOptions,
            IVelsaVelHubClient eventsHandler,
            IAncHubClientConnectionEvents connectionEvents,
            ISignalRAuthHack authHack)
        {
            // `httpRequestOptions` is the only argument that may be null; `ConfigureConnection`
            // skips the extra cookies and headers then.
            if (signalRConfig == null)
            {
                throw new ArgumentNullException(nameof(signalRConfig));
            }

            if (effectiveConfig == null)
            {
                throw new ArgumentNullException(nameof(effectiveConfig));
            }

            if (eventsHandler == null)
            {
                throw new ArgumentNullException(nameof(eventsHandler));
            }
            this.connectionEvents = connectionEvents
                ?? throw new ArgumentNullException(nameof(connectionEvents));

            this.authHack = authHack
                ?? throw new ArgumentNullException(nameof(authHack));

            // The default automatic client reconnect actually just slows the user if the server or connection goes
            // down--it never solves an actual problem.
            this.hubConnection = new HubConnectionBuilder()
                .WithUrl(
                    signalRConfig.HubConnectionUri,
                    o => ConfigureConnection(
                        signalRConfig,
                        effectiveConfig,
                        httpRequestOptions,
                        o,
                        this.authHack))
                .WithAutomaticReconnect(DalrevoAncRetryPolicy.Instance)
                .Build();

            // Handlers are attached before any start, so no server call can arrive before its
            // handler exists. The string names and argument types must match what the server
            // sends.
            this.onDidConnectOK = this.hubConnection.On<int, int?>("DidConnectOK", eventsHandler.DidConnectOK);
            this.onDidNotConnectOK = this.hubConnection.On<string>("DidNotConnectOK", eventsHandler.DidNotConnectOK);
            this.onPing = this.hubConnection.On<long>("Ping", eventsHandler.Ping);
            this.onNotifyNewPendingData = this.hubConnection.On<long>("NotifyNewPendingData", eventsHandler.NotifyNewPendingData);
            this.onRequestResend = this.hubConnection.On("RequestResend", eventsHandler.RequestResend);

            this.hubConnection.Closed += connectionEvents.OnClosedAsync;
            this.hubConnection.Reconnected += this.connectionEvents.OnReconnectedAsync;
            this.hubConnection.Reconnecting += this.connectionEvents.OnReconnectingAsync;

            // `ServerHub` shares this connection, so its invocations work only while the
            // connection is connected.
            this.ServerHub = new DalrevoAncServerHub(this.hubConnection);
        }

        /// <summary>
        /// Called from the `WithUrl` options delegate rather than from the constructor. The auth
        /// header is therefore read from `authHack` each time the library runs the delegate, not
        /// once at construction.
        /// </summary>
        private static void ConfigureConnection(
            ISignalRClientConfig cfg,
            EffectiveConfig effectiveCfg,
            IDataSourceSignalRHttpRequestOptions? httpRequestOptions,
            HttpConnectionOptions httpOpts,
            ISignalRAuthHack authHack)
        {
            // Set local variables inside the delegate method so that they're fresh before each HTTP connection attempt.
            string hubConnectionAuthHeaderValue = authHack.GetCurrentHttpAuthHeader().ToString();

            // `HttpRequestHeader.Authorization.ToString()` yields the key "Authorization". Using
            // the indexer replaces any value already stored under that key.
            httpOpts.Headers[HttpRequestHeader.Authorization.ToString()] = hubConnectionAuthHeaderValue;

            // Standard mechanism to get more HTTP headers or http cookies to send with the connection request...
            if (httpRequestOptions != null)
            {
                if (httpRequestOptions.ShouldAddCookies)
                {
                    httpRequestOptions.AddCookies(effectiveCfg, cfg, httpOpts.Cookies);
                }

                var defaultHeaders = httpRequestOptions.GetDefaultRequestHttpHeaders(effectiveCfg, cfg);

                if (defaultHeaders != null)
                {
                    foreach (var header in defaultHeaders)
                    {
                        // `Add` puts each pair into the header dictionary; a default header whose
                        // key is already present, such as "Authorization" set above, is refused
                        // there.
                        httpOpts.Headers.Add(header);
                    }
                }
            }
        }

        public IVelsaVelServerHub ServerHub { get; }

        public async Task StartAsync(CancellationToken cancellationToken)
        {
            if (this.isDisposed)
            {
                throw new ObjectDisposedException(nameof(DalrevoSignalRClient));
            }

            // Only `Disconnected` goes on to connect. A call made while a connect or reconnect is
            // in progress, or while already connected, returns at once without waiting.
            switch (this.hubConnection.State)
            {
                case HubConnectionState.Disconnected:
                {
                    break;
                }
                case HubConnectionState.Connected:
                case HubConnectionState.Connecting:
                case HubConnectionState.Reconnecting:
                {
                    return;
                }
                default:
                {
                    // Reached only for a state value outside the four named cases.
                    throw ExhaustiveMatch.Failed(this.hubConnection.State);
                }
            }

            // The delay is doubled before the first wait, so the waits run 2, 4, 8, 16, then 30
            // minutes, and 30 minutes from then on.
            var retryDelay = TimeSpan.FromMinutes(1.0);
            while (true)
            {
                // Checked each pass, so a token cancelled during a wait or a failed attempt ends
                // the loop with `OperationCanceledException`.
                cancellationToken.ThrowIfCancellationRequested();

                try
                {
                    await this.hubConnection.StartAsync(cancellationToken).ConfigureAwait(false);
                    break; // out of Retry loop
                }
                catch (Exception ex)
                when (IsRetryableConnectionException(ex, cancellationToken.IsCancellationRequested)) // including HttpRequestException
                {
                    // Increase retry delay by a factor of 2.
                    retryDelay = retryDelay.Add(retryDelay);

                    if (retryDelay > _maxConnectRetryDelay)
                    {
                        retryDelay = _maxConnectRetryDelay;
                    }

                    // Reports the failure together with the delay about to be waited.
                    this.connectionEvents.OnConnectError(ex: ex, retryIn: retryDelay);

                    // It might not have cancellationToken--but here we go to be safe...
                    await Task.Delay(retryDelay, cancellationToken).ConfigureAwait(false);
                }
            }
        }

        // Prior, on:
        //
        //     System.Net.Http.HttpRequestException: No such host is known.
        //
        // ... we prefer to handle only the most obviously retryable exceptions. This avoids us 
        // needing to understand the inner mechanics of SignalR` client.
        private static bool IsRetryableConnectionException(Exception ex, bool isStartAsyncCancellationRequested)
        {
            // Any exception not matched here leaves `StartAsync` unhandled and ends the retries.
            // An `OperationCanceledException` counts as retryable only when the caller's token is
            // not cancelled. Once the caller has cancelled, it propagates instead.
            return ex is System.IO.IOException
                || ex is Microsoft.AspNetCore.SignalR.HubException
                   /* This exception occurs when the client individually calls this.socket.Dispose(). Fine:
                      System.InvalidOperationException: The TcpClient is not connected to a remote host. Calling Connect, BeginConnect, GetStream, EndConnect or using one of the TcpClient.Client properties causes the TcpClient to become active.
                        at System.Net.Sockets.TcpClient.GetStream()
                        at System.Net.Http.HttpConnectionPool.CreateConnectionAsync(HttpRequestMessage request, CancellationToken cancellationToken) */
                || ex is InvalidOperationException
                || ex is System.IO.InvalidDataException
                || (ex is OperationCanceledException && isStartAsyncCancellationRequested == false); // We *somewhat* want cancellation to be *respected* here.
        }

        public async Task StopAsync(CancellationToken cancellationToken)
        {
            await this.hubConnection.StopAsync(cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Safe to call twice: a second call returns here. Because `isDisposed` is set in the
        /// `finally`, even a throwing connection disposal leaves the object marked disposed.
        /// </summary>
        public async ValueTask DisposeAsync()
        {
            if (this.isDisposed)
            {
                return;
            }

            // IVelsaVelHubClient add/remove handlers
            this.onDidConnectOK.Dispose();
            this.onDidNotConnectOK.Dispose();
            this.onPing.Dispose();
            this.onNotifyNewPendingData.Dispose();
            this.onRequestResend.Dispose();

            try
            {
                await this.hubConnection.DisposeAsync().ConfigureAwait(false);
            }
            finally
            {
                this.isDisposed = true;
            }
        }

        /// <summary>
        /// Upper bound for the wait between first-connect attempts in `StartAsync`.
        /// </summary>
        private static readonly TimeSpan _maxConnectRetryDelay = TimeSpan.FromMinutes(30.0);

        /// <summary>
        /// Sends client-to-server calls over the shared connection.
        /// </summary>
        private sealed class DalrevoAncServerHub : IVelsaVelServerHub
        {
            private readonly HubConnection hc;

            public DalrevoAncServerHub(HubConnection hc) => this.hc = hc
                ?? throw new ArgumentNullException(nameof(hc));

            public async Task PongAsync(long token, string message, CancellationToken cancellationToken)
            {
                // `InvokeAsync` waits for the server to complete "Pong". It passes the caller's
                // token, so cancelling abandons the wait.
                await this.hc.InvokeAsync("Pong", token, message, cancellationToken).ConfigureAwait(false);
            }
        }
    }

    /// <summary>
    /// Used only for automatic reconnects after an established connection drops. Failures of the
    /// first connect are retried by `StartAsync`, not by this policy.
    /// </summary>
    internal sealed class DalrevoAncRetryPolicy : IRetryPolicy
    {
        public static DalrevoAncRetryPolicy Instance { get; } = new DalrevoAncRetryPolicy();

        private DalrevoAncRetryPolicy() { }

        /// <summary>
        /// Ignores `retryContext` and never returns null, so automatic reconnection keeps trying
        /// every 30 seconds without giving up.
        /// </summary>
        public TimeSpan? NextRetryDelay(RetryContext retryContext) => TimeSpan.FromSeconds(30.0);
    }
}
