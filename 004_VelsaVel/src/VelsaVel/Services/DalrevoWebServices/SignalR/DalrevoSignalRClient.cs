using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

using ExhaustiveMatching;

using Microsoft.AspNet.SignalR.Client;

using Newtonsoft.Json.Linq;

using VelsaVel.Config;
using VelsaVel.Data;
using Dalrevo.Welnerex.SignalR;

using Meldanor.Utility;

namespace VelsaVel.Services.DalrevoWebServices.SignalR
{
    /// <summary>
    /// Client for the classic ASP.NET SignalR hub. On top of the start retry loop, it runs a
    /// background restart loop after the connection is closed.
    /// </summary>
    public sealed class DalrevoSignalRClient : IDisposable, ISignalRClient, IAsyncDisposable
    {
        private static readonly TimeSpan _maxConnectRetryDelay = TimeSpan.FromMinutes(30.0);

        private readonly ISignalRClientConfig cfg;
        private readonly IVelsaVelHubClient eventsHandler;
        private readonly IVelsaVelHubClientConnectionEvents connectionEvents;
        private readonly ISignalRAuthHack authHack;
        private readonly HubConnection2 hubConnection;
        private bool isDisposed = false;
        private readonly IHubProxy velsaVelHubProxy;
        // All callables. They must be disposed of prior to disposing of the real HubConnection.
        private readonly IDisposable onDidConnectOK;
        private readonly IDisposable onDidNotConnectOK;
        private readonly IDisposable onPing;
        private readonly IDisposable onNotifyNewPendingData;
        private readonly IDisposable onRequestResend;
        private readonly IDisposable onNotifyProtractorClientOfItemToGet;
        private readonly IDisposable onNotifyShopMonkeyClientOfItemToGet;
        /// <summary>
        /// restartLock guards isManuallyRestarting and restartTask. At most one background restart
        /// loop runs at a time.
        /// </summary>
        private readonly object restartLock;
        private bool isManuallyRestarting;
        private Task? restartTask;
        private readonly TimeSpan initialRestartDelay;
        private readonly TimeSpan maxRestartDelay;

        public DalrevoSignalRClient(
            ISignalRClientConfig signalRConfig,
            EffectiveConfig effectiveConfig,
            IDataSourceSignalRHttpRequestOptions? httpRequestOptions,
            IVelsaVelHubClient eventsHandler,
            IVelsaVelHubClientConnectionEvents connectionEvents,
            ISignalRAuthHack authHack)
        {
            this.restartLock = new object();
            // The restart loop first waits 30 seconds, then 60, 120 and 240 seconds, then stays
            // capped at 300 seconds (5 minutes).
            this.initialRestartDelay = TimeSpan.FromSeconds(30.0);
            this.maxRestartDelay = TimeSpan.FromMinutes(5.0);
            if (effectiveConfig == null)
            {
                throw new ArgumentNullException(nameof(effectiveConfig));
            }

            this.cfg = signalRConfig
                ?? throw new ArgumentNullException(nameof(signalRConfig));

            this.eventsHandler = eventsHandler
                ?? throw new ArgumentNullException(nameof(eventsHandler));

            this.connectionEvents = connectionEvents
                ?? throw new ArgumentNullException(nameof(connectionEvents));

            this.authHack = authHack
                ?? throw new ArgumentNullException(nameof(authHack));

            // The Authorization header is not set here. OnStateChanged adds it when the state
            // becomes Connecting or Reconnecting, which happens before each connection attempt.
            this.hubConnection = new HubConnection2(signalRConfig.HubConnectionUri.ToString(), true);

            ConfigureConnection(
                signalRConfig,
                effectiveConfig,
                httpRequestOptions,
                this.hubConnection);

            // Handlers must be registered on the proxy before Start, because the hub proxy set is
            // fixed once the connection starts.
            this.velsaVelHubProxy = this.hubConnection.CreateHubProxy("VelsaVelHub");

            this.onDidConnectOK = this.velsaVelHubProxy.On<int, int?>("DidConnectOK", eventsHandler.DidConnectOK);
            this.onDidNotConnectOK = this.velsaVelHubProxy.On<string>("DidNotConnectOK", eventsHandler.DidNotConnectOK);
            this.onPing = this.velsaVelHubProxy.On<long>("Ping", eventsHandler.Ping);
            this.onNotifyNewPendingData = this.velsaVelHubProxy.On<long>("NotifyNewPendingData", eventsHandler.NotifyNewPendingData);
            this.onRequestResend = this.velsaVelHubProxy.On("RequestResend", eventsHandler.RequestResend);
            // Both item-fetch notices take three string arguments from the server, and the number
            // of arguments must match the server's call.
            this.onNotifyProtractorClientOfItemToGet = this.velsaVelHubProxy.On<string, string, string>(
                "NotifyProtractorClientOfItemToGet",
                eventsHandler.NotifyProtractorClientOfItemToGet
            );
            this.onNotifyShopMonkeyClientOfItemToGet = this.velsaVelHubProxy.On<string, string, string>(
                "NotifyShopMonkeyClientOfItemToGet",
                eventsHandler.NotifyShopMonkeyClientOfItemToGet
            );

            // Closed and Reconnected go through private handlers so that the restart loop can be
            // controlled. The other events are passed straight to connectionEvents.
            this.hubConnection.Closed += this.OnInternalClosed;
            this.hubConnection.ConnectionSlow += this.connectionEvents.OnConnectionSlow;
            this.hubConnection.Error += this.connectionEvents.OnError;
            this.hubConnection.Reconnected += this.OnInternalReconnected;
            this.hubConnection.Reconnecting += this.connectionEvents.OnReconnecting;
            this.hubConnection.StateChanged += this.OnStateChanged;

            this.ServerHub = new DefaultVelsaVelServerHub(this.velsaVelHubProxy);
        }

        public IVelsaVelServerHub ServerHub { get; }

        /// <summary>
        /// Every connection attempt passes through Connecting or Reconnecting, so this is where a
        /// changed auth header gets applied. Any state not listed here throws.
        /// </summary>
        private void OnStateChanged(StateChange stateChange)
        {
            switch (stateChange.NewState)
            {
                case ConnectionState.Connecting: // Could be the initial connection, or a reconnection attempt.
                case ConnectionState.Reconnecting: // Actually, currently, comes after Connecting
                {
                    // Since a "reconnecting" will be a totally new connection attempt (i.e., "connect")'someone
                    // may have given us a new auth header to use, which must be applied when reconnecting.
                    var bearerAuthHeaderValue = authHack.GetCurrentHttpAuthHeader().ToString();

                    // All connection attempts travel through this method. If the auth header has changed, we need to
                    // apply the new one...
                    this.SetHubConnectionAuthorizationHeader(bearerAuthHeaderValue);

                    this.ReportStateChange(stateChange);

                    break;
                }
                default:
                {
                    throw ExhaustiveMatch.Failed(stateChange.NewState);
                }
                case ConnectionState.Connected: // Established
                case ConnectionState.Disconnected: // If a retry keeps failing, but the retries are finite, we can eventually get into "disconnected."
                {
                    this.ReportStateChange(stateChange);

                    break;
                }
            }
        }

        private void ReportStateChange(StateChange stateChange)
        {
            // The transport can be null before negotiation finishes, so its name is passed as null
            // in that case.
            this.connectionEvents.OnStateChange(
                this.hubConnection.Url,
                this.hubConnection.Transport?.Name,
                EnumTraits<VelsaVelHubClientConnectionState>.CastFrom(stateChange.OldState),
                EnumTraits<VelsaVelHubClientConnectionState>.CastFrom(stateChange.NewState));
        }

        /// <summary>
        /// The header is only written when its value changes under ordinal comparison. A missing
        /// header is added.
        /// </summary>
        private void SetHubConnectionAuthorizationHeader(string newAuthHeaderValue)
        {
            if (this.hubConnection.Headers.TryGetValue(HttpRequestHeader.Authorization.ToString(), out string? hubConnectionAuthHeaderValue))
            {
                if (!StringComparer.Ordinal.Equals(
                        newAuthHeaderValue,
                        hubConnectionAuthHeaderValue))
                {
                    // Remember, kids: don't use this mechanism e.g. for OAuth token refresh unless you know the
                    // ramifications. Restarting a connection on such an an event could lead to a boot-strapping-style
                    // thundering herd issue on the server, overloading it.

                    // I think we just want to refer to the latest in a later connection attempt.
                    this.hubConnection.Headers[HttpRequestHeader.Authorization.ToString()] = newAuthHeaderValue;
                }
            }
            else
            {
                this.hubConnection.Headers.Add(
                    HttpRequestHeader.Authorization.ToString(),
                    newAuthHeaderValue);
            }
        }

        /// <summary>
        /// Unlike the other client, this runs once in the constructor. Cookies and default headers
        /// are fixed for the lifetime of the connection.
        /// </summary>
        private static void ConfigureConnection(
            ISignalRClientConfig cfg,
            EffectiveConfig effectiveCfg,
            IDataSourceSignalRHttpRequestOptions? httpRequestOptions,
            HubConnection2 hubConnection)
        {
            // Standard mechanism to get more HTTP headers or http cookies to send with the connection request...
            if (httpRequestOptions != null)
            {
                if (httpRequestOptions.ShouldAddCookies)
                {
                    if (hubConnection.CookieContainer == null)
                    {
                        // Otherwise AddCookies fails with a NullReferenceException.
                        hubConnection.CookieContainer = new CookieContainer();
                    }

                    httpRequestOptions.AddCookies(effectiveCfg, cfg, hubConnection.CookieContainer);
                }

                var defaultHeaders = httpRequestOptions.GetDefaultRequestHttpHeaders(effectiveCfg, cfg);

                if (defaultHeaders != null)
                {
                    foreach (var header in defaultHeaders)
                    {
                        // Headers.Add throws on a duplicate key, so a default header that repeats
                        // a name already present would make the constructor fail.
                        hubConnection.Headers.Add(header.Key, header.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Errors that could be resolved by <see cref="StartAsync(CancellationToken)"/> again, triggering an "internal"
        /// retry of <see cref="HubConnection.Start()"/>, should be classified as <see cref="HttpRequestException"/>.
        /// Anything else (like <see cref="ArgumentException"/>) will not be retried.
        /// 
        /// <para>Some classic examples of retryable exceptions include, when the internet connection goes dead:
        /// 
        ///     System.Net.Http.HttpRequestException: No such host is known.
        ///        in Microsoft.AspNet.SignalR.Client.SignalRClient.BrowserNavigateAuthorized.d__8.MoveNext
        /// 
        /// ...and when the host at the specified IP refuses SignalR connections:
        /// 
        ///     System.Func`1[Dalrevo.Welnerex.SignalR.ISignalRClient] (18)
        ///     System.Net.Http.HttpRequestException: No connection could be made because the target machine actively refused it. ---> System.Net.Sockets.SocketException (1225)
        ///        --- End of inner exception stack trace ---
        ///        in Microsoft.AspNet.SignalR.Client.SignalRClient.BrowserNavigateAuthorized.d__8.MoveNext</para>
        /// 
        /// <para>On a denial to provide authorization, we get:
        /// 
        ///     System.Func`1[Dalrevo.Welnerex.SignalR.ISignalRClient] (18)
        ///     System.Net.Http.HttpRequestException: Response status code does not indicate success: 401 (Unauthorized).
        ///        at Microsoft.AspNet.SignalR.Client.SignalRClient.BrowserNavigateAuthorized.d__8.MoveNext() in ...
        /// 
        /// ...and we stop; we do not retry.</para>
        /// 
        /// <para>Reconnecting after a network loss will *first* produce:
        /// 
        ///     No connection could be made because the target machine actively refused it. ---> System.Net.Sockets.SocketException (0)
        ///        --- End of inner exception stack trace ---
        ///        at Microsoft.AspNet.SignalR.Client.SignalRClient.Negotiate.d__24.MoveNext() in ...</para>
        /// 
        /// <para>Note that this is different from the "refused it" error that surfaces when an attempt is
        /// made and when there is no host to receive it, e.g.:
        /// 
        ///     No such host is known.
        ///        at Microsoft.AspNet.SignalR.Client.SignalRClient.Negotiate.d__24.MoveNext</para>
        /// 
        /// <para>When the connection comes back up, we then get:
        /// 
        ///     [Error] WebSocket connection to 'ws://127.0.0.1:49281/signalr/connect?transport=webSockets&amp;...' failed: There was a problem with the transport.
        ///     [Error] Error during establishing the web socket transport.
        ///     Microsoft.AspNet.SignalR.Client.WebSockets.WebSocketException (0): Invalid server response code 'NotFound'. The status code of the response was not expected. ---> System.Net.WebSockets.WebSocketException (0): System.Net.InvalidHttpResponseException
        ///        in System.Attempt5.Net.WebSockets.ClientWebSocket.d__44.MoveNext()</para>
        /// </summary>
        public async Task StartAsync(CancellationToken cancellationToken)
        {
            if (this.isDisposed)
            {
                throw new ObjectDisposedException(nameof(DalrevoSignalRClient));
            }

            switch (this.hubConnection.State)
            {
                case ConnectionState.Disconnected:
                {
                    break;
                }
                case ConnectionState.Connected:
                case ConnectionState.Connecting:
                case ConnectionState.Reconnecting:
                {
                    return;
                }
                default:
                {
                    throw ExhaustiveMatch.Failed(this.hubConnection.State);
                }
            }

            // This has the same timing as the other client: 2, 4, 8 and 16 minutes, then 30
            // minutes. Only HttpRequestException is retried, and any other exception leaves the
            // loop and reaches the caller.
            var retryDelay = TimeSpan.FromMinutes(1.0);
            while (true)
            {
                cancellationToken.ThrowIfCancellationRequested();

                try
                {
                    await this.hubConnection.Start().ConfigureAwait(false);
                    return; // if we complete, we're done.
                }
                catch (HttpRequestException ex) // automatically retryable
                {
                    // Increase retry delay by a factor of 2.
                    retryDelay = retryDelay.Add(retryDelay);

                    if (retryDelay > _maxConnectRetryDelay)
                    {
                        retryDelay = _maxConnectRetryDelay;
                    }

                    this.connectionEvents.OnConnectError(ex: ex, retryIn: retryDelay);

                    // It might not have cancellationToken--but here we go to be safe...
                    await Task.Delay(retryDelay, cancellationToken).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Closed fires for every close, including ones that happen after Stop. Unless the client
        /// is disposed, a single background restart loop is started.
        /// </summary>
        private void OnInternalClosed()
        {
            this.connectionEvents.OnClosed();

            // Could occur if the internet connection drops, or the server powers down.

            // Don't restart if we're being disposed or already restarting
            if (this.isDisposed)
            {
                return;
            }

            lock (this.restartLock)
            {
                if (this.isManuallyRestarting)
                {
                    return;
                }

                // The flag is set inside the lock before Task.Run, so a second Closed event that
                // arrives while the loop is running does not start another loop.
                this.isManuallyRestarting = true;
                // Start restart task in background.
                this.restartTask = Task.Run(async () => await this.TryRestartConnectionAsync().ConfigureAwait(false));
            }
        }

        /// <summary>
        /// This clears the flag and the task, so a later Closed event can start a new restart loop.
        /// </summary>
        private void OnInternalReconnected()
        {
            lock (this.restartLock)
            {
                this.isManuallyRestarting = false;
                this.restartTask = null;
            }

            this.connectionEvents.OnReconnected();
        }

        /// <summary>
        /// The wait comes before each check and attempt, so the first manual Start happens 30
        /// seconds after the close. A failed attempt doubles the delay, up to 5 minutes.
        /// </summary>
        private async Task TryRestartConnectionAsync()
        {
            var retryDelay = this.initialRestartDelay;
            var attemptNumber = 0;

            while (!this.isDisposed)
            {
                attemptNumber++;

                try
                {
                    await Task.Delay(retryDelay).ConfigureAwait(false);

                    if (this.isDisposed)
                    {
                        break;
                    }

                    // Wait a bit before restarting (give the original connection time to try auto-reconnect).
                    // But check if we're still disconnected before proceeding.
                    var currentState = this.hubConnection.State;
                    // Any state other than Disconnected means another path has already connected
                    // or is working on it, so the loop ends without calling Start.
                    if (currentState == ConnectionState.Connected ||
                        currentState == ConnectionState.Connecting ||
                        currentState == ConnectionState.Reconnecting)
                    {
                        // Auto-reconnect succeeded, we're done.
                        lock (this.restartLock)
                        {
                            this.isManuallyRestarting = false;
                        }
                        break;
                    }

                    // Still disconnected, try manual restart.
                    this.connectionEvents.OnConnectError(
                        new InvalidOperationException($"SignalR connection was closed and automatic reconnection failed. Attempting manual restart (attempt #{attemptNumber})."),
                        retryDelay);

                    // If Start throws, the exception goes to the first catch while the client is
                    // not disposed, and the loop tries again after a longer delay.
                    await this.hubConnection.Start().ConfigureAwait(false);

                    // Restart succeeded, OnInternalReconnected will be called by the Reconnected event.
                    // But we can also handle it here to ensure state is reset.
                    lock (this.restartLock)
                    {
                        this.isManuallyRestarting = false;
                    }

                    this.connectionEvents.OnReconnected();
                    break;
                }
                catch (Exception ex) when (!this.isDisposed)
                {
                    // Increase retry delay exponentially.
                    retryDelay = TimeSpan.FromTicks(retryDelay.Ticks * 2);

                    if (retryDelay > this.maxRestartDelay)
                    {
                        retryDelay = this.maxRestartDelay;
                    }

                    this.connectionEvents.OnConnectError(ex, retryDelay);
                }
                catch
                {
                    // Disposed or other unrecoverable error, stop trying.
                    lock (this.restartLock)
                    {
                        this.isManuallyRestarting = false;
                    }

                    break;
                }
            }
        }

        public void Stop()
        {
            this.hubConnection.Stop();
        }

        /// <summary>
        /// The classic client's Stop takes no token. The token only stops Stop from running if it
        /// is cancelled before the task starts.
        /// </summary>
        Task ISignalRClient.StopAsync(CancellationToken cancellationToken)
        {
            return Task.Run(this.Stop, cancellationToken);
        }

        ValueTask IAsyncDisposable.DisposeAsync()
        {
            this.Dispose();
            return default;
        }

        /// <summary>
        /// This waits at most 5 seconds for a running restart loop. The loop can still be inside
        /// Task.Delay, which does not observe disposal, so the wait may time out.
        /// </summary>
        public void Dispose()
        {
            if (this.isDisposed)
            {
                return;
            }

            // Wait for restart task to complete if it's running (using same lock as OnInternalClosed).
            Task? taskToWaitFor = null;
            lock (this.restartLock)
            {
                taskToWaitFor = this.restartTask;
            }

            if (taskToWaitFor != null)
            {
                try
                {
                    taskToWaitFor.Wait(TimeSpan.FromSeconds(5.0));
                }
                catch
                {
                    // Ignore any errors while waiting for the restart task.
                }
            }

            // The proxy handlers are disposed before the connection, as the field comment
            // requires.
            try
            {
                // IVelsaVelHubClient add/remove handlers
                this.onDidConnectOK.Dispose();
                this.onDidNotConnectOK.Dispose();
                this.onPing.Dispose();
                this.onNotifyNewPendingData.Dispose();
                this.onRequestResend.Dispose();
                this.onNotifyProtractorClientOfItemToGet.Dispose();
                this.onNotifyShopMonkeyClientOfItemToGet.Dispose();

                // Other errors from hubConnection.Dispose() are allowed to surface for logging.
                try
                {
                    this.hubConnection.Dispose();
                }
                catch (NullReferenceException)
                {
                    // A NullReferenceException while disposing the connection is ignored.
                }
            }
            finally
            {
                // The flag is set in finally, so an exception thrown from Dispose still stops
                // later restart attempts and StartAsync calls.
                this.isDisposed = true;
            }
        }

        /// <summary>
        /// Invokes server hub methods through the hub proxy.
        /// </summary>
        private sealed class DefaultVelsaVelServerHub : IVelsaVelServerHub
        {
            private readonly IHubProxy velsaVelHubProxy;

            public DefaultVelsaVelServerHub(IHubProxy velsaVelHubProxy) => this.velsaVelHubProxy = velsaVelHubProxy
                ?? throw new ArgumentNullException(nameof(velsaVelHubProxy));

            public async Task PongAsync(long token, string message, CancellationToken cancellationToken)
            {
                // The proxy invocation does not take the cancellation token.
                await this.velsaVelHubProxy.Invoke("Pong", token, message).ConfigureAwait(false);
            }
        }
    }

    /// <summary>
    /// Hub connection that raises <see cref="Received2"/> for every received message.
    /// </summary>
    public sealed class HubConnection2 : HubConnection
    {
        public HubConnection2(string url) : base(url) { }

        public HubConnection2(string url, bool useDefaultUrl) : base(url, useDefaultUrl) { }

        public HubConnection2(string url, string queryString) : base(url, queryString) { }

        public HubConnection2(string url, IDictionary<string, string> queryString) : base(url, queryString) { }

        /// <summary>
        /// Allow us to listen at the earliest occasion, which the builtin `Received` event doesn't allow for, it seems.
        /// </summary>
        protected override void OnMessageReceived(JToken message)
        {
            // This is raised before the base handling, so a listener sees a message even when base
            // processing of that message fails.
            this.Received2?.Invoke(message);
            base.OnMessageReceived(message);
        }

        /// <summary>
        /// The built-in event isn't raised if the library chooses not to handle the event due to errors in parsing.
        /// We kind of want to know what messages are coming down the pipe in unusual circumstances regardless of
        /// whether we can handle them as a result of corrupted message or a version mismatch.
        /// </summary>
        public event Action<JToken> Received2;
    }
}
