/*
 * Reports SignalR connection callbacks from both hub interfaces through a general
 * IReportingService, using message-only LogEvent entries. Messages from the ANC hub carry their
 * own "ANC" prefix. Compared with the console sink, slow-connection notices and incoming messages
 * are dropped, and VelsaVel hub errors are logged with a fixed message plus the exception. Failed
 * starts, and exceptions passed to the ANC close and reconnect callbacks, go to LogNonfatal; the
 * async callbacks return an already completed task.
 */
using System;
using System.Threading.Tasks;

using Newtonsoft.Json.Linq;

using Sfcd.Utility;

using VelsaVel.Services.Reporting;

namespace VelsaVel.Services.DalrevoWebServices.SignalR
{
    /// <summary>
    /// For debugging, to track (only) the *significant* events in the application (as opposed to SignalR plumbing-level events).
    /// </summary>
    public sealed class OnlySignificantClientConnectionEvents : IVelsaVelHubClientConnectionEvents, IAncHubClientConnectionEvents
    {
        /// <summary>
        /// Any IReportingService works here, since only the message-only LogEvent and LogNonfatal
        /// are used.
        /// </summary>
        private readonly IReportingService reporting;

        public OnlySignificantClientConnectionEvents(IReportingService reporting)
        {
            this.reporting = reporting ?? throw new ArgumentNullException(nameof(reporting));
        }

        void IVelsaVelHubClientConnectionEvents.OnStateChange(string hubUri, string transportName, VelsaVelHubClientConnectionState oldState, VelsaVelHubClientConnectionState newState)
        {
            reporting.LogEvent("[Hub {0}] {1}: {2} --> {3}".FmtInv(hubUri, transportName, oldState, newState));
        }
        void IVelsaVelHubClientConnectionEvents.OnClosed()
        {
            reporting.LogEvent("Connection Closed");
        }
        void IVelsaVelHubClientConnectionEvents.OnReconnected()
        {
            reporting.LogEvent("Reconnected");
        }
        void IVelsaVelHubClientConnectionEvents.OnReconnecting()
        {
            reporting.LogEvent("Reconnecting...");
        }
        /// <summary>
        /// Slow-connection notices are dropped without logging.
        /// </summary>
        void IVelsaVelHubClientConnectionEvents.OnConnectionSlow()
        {
            // No-op
        }
        void IVelsaVelHubClientConnectionEvents.OnError(Exception ex)
        {
            // The exception's text is not copied into the message; it travels only as the attached
            // exception.
            this.reporting.LogNonfatal("SignalR HubConnection Error", ex);
        }
        void IVelsaVelHubClientConnectionEvents.OnConnectError(Exception ex, TimeSpan retryIn)
        {
            // For example, a retryIn of 5 minutes is printed as 5.00.
            var msg = "HubConnection.Start failed. Will retry in {0:N2} minutes.".FmtInv(retryIn.TotalMinutes);
            reporting.LogNonfatal(msg, ex);
        }
        void IVelsaVelHubClientConnectionEvents.OnMessageReceived(JToken json)
        {
            // No-op
        }
        Task IAncHubClientConnectionEvents.OnClosedAsync(Exception exception)
        {
            reporting.LogEvent("ANC SignalR Connection Closed");
            // Only a close that carries an exception adds a nonfatal entry; with a null exception,
            // just the event is logged.
            if (exception != null)
                this.reporting.LogNonfatal("Connection Closed: " + exception.Message, exception);

            return Task.CompletedTask;
        }
        Task IAncHubClientConnectionEvents.OnReconnectedAsync(string str)
        {
            if (str != null)
                reporting.LogEvent("ANC SignalR Connection Reconnected: " + str);
            else
                reporting.LogEvent("ANC SignalR Connection Reconnected");

            return Task.CompletedTask;
        }
        Task IAncHubClientConnectionEvents.OnReconnectingAsync(Exception exception)
        {
            this.reporting.LogEvent("ANC SignalR Reconnecting...");
            // As with close, a reconnect without an exception logs only the event line.
            if (exception != null)
                this.reporting.LogNonfatal("Reconnecting: " + exception.Message, exception);

            return Task.CompletedTask;
        }
        void IAncHubClientConnectionEvents.OnConnectError(Exception ex, TimeSpan retryIn)
        {
            var msg = "ANC HubConnection.Start failed. Will retry in {0:N2} minutes.".FmtInv(retryIn.TotalMinutes);
            reporting.LogNonfatal(msg, ex);
        }
    }
}
