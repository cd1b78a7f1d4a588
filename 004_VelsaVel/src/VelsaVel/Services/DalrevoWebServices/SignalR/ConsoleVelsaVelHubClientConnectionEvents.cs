/*
 * Turns SignalR connection callbacks from two interfaces into entries on the console reporting
 * service. Callbacks from the VelsaVel hub are logged under the "SignalR Connection" category, and
 * callbacks from the ANC hub under "ANC SignalR Connection". Errors and failed starts go to
 * LogNonfatal with the exception attached. The instance keeps no state beyond the reporting
 * service, and the async ANC callbacks finish synchronously by returning an already completed
 * task.
 */
using System;
using System.Threading.Tasks;

using Newtonsoft.Json.Linq;

using Sfcd.Utility;

using VelsaVel.Services.Reporting;

namespace VelsaVel.Services.DalrevoWebServices.SignalR
{
    /// <summary>
    /// For testing/development, to provide additional info to the console about what the SignalR client is doing.
    /// </summary>
    public sealed class ConsoleVelsaVelHubClientConnectionEvents : IVelsaVelHubClientConnectionEvents, IAncHubClientConnectionEvents
    {
        /// <summary>
        /// Set once at construction and never null; every logging callback below writes through it
        /// with a category and a message.
        /// </summary>
        private readonly ConsoleReportingService reporting;

        public ConsoleVelsaVelHubClientConnectionEvents(ConsoleReportingService reporting)
        {
            this.reporting = reporting ?? throw new ArgumentNullException(nameof(reporting));
        }

        void IVelsaVelHubClientConnectionEvents.OnStateChange(string hubUri, string transportName, VelsaVelHubClientConnectionState oldState, VelsaVelHubClientConnectionState newState)
        {
            // With hubUri "h" and transportName "t", the entry reads "[Hub h] t: <old> --> <new>",
            // with each state formatted by FmtInv.
            reporting.LogEvent("SignalR Connection", "[Hub {0}] {1}: {2} --> {3}".FmtInv(hubUri, transportName, oldState, newState));
        }
        void IVelsaVelHubClientConnectionEvents.OnClosed()
        {
            reporting.LogEvent("SignalR Connection", "Connection Closed");
        }
        void IVelsaVelHubClientConnectionEvents.OnReconnected()
        {
            reporting.LogEvent("SignalR Connection", "Reconnected");
        }
        void IVelsaVelHubClientConnectionEvents.OnReconnecting()
        {
            reporting.LogEvent("SignalR Connection", "Reconnecting...");
        }
        void IVelsaVelHubClientConnectionEvents.OnConnectionSlow()
        {
            reporting.LogEvent("SignalR Connection", "Connection Slow");
        }
        void IVelsaVelHubClientConnectionEvents.OnError(Exception ex)
        {
            // The exception's Message is read here, so a null exception throws at this point
            // instead of being logged.
            this.reporting.LogNonfatal("SignalR Error: \"" + ex.Message + "\".", ex);
        }
        void IVelsaVelHubClientConnectionEvents.OnConnectError(Exception ex, TimeSpan retryIn)
        {
            // A retryIn of 90 seconds gives TotalMinutes 1.5, which the N2 format prints with two
            // decimals as 1.50.
            var msg = "HubConnection.Start failed. Will retry in {0:N2} minutes.".FmtInv(retryIn.TotalMinutes);
            reporting.LogNonfatal(msg, ex);
        }
        /// <summary>
        /// Incoming hub messages are ignored, so their payloads never reach the console.
        /// </summary>
        void IVelsaVelHubClientConnectionEvents.OnMessageReceived(JToken json)
        {
            // No-op
        }
        Task IAncHubClientConnectionEvents.OnClosedAsync(Exception exception)
        {
            reporting.LogEvent("ANC SignalR Connection", "Connection Closed");
            // A null exception is treated as a normal close and produces only the event above;
            // otherwise the reason is also logged as nonfatal.
            if (exception != null)
                this.reporting.LogNonfatal("Connection Closed: " + exception.Message, exception);

            return Task.CompletedTask;
        }
        Task IAncHubClientConnectionEvents.OnReconnectedAsync(string str)
        {
            // The reconnect string is appended to the message only when one is supplied.
            if (str != null)
                reporting.LogEvent("ANC SignalR Connection", "Connection Reconnected: " + str);
            else
                reporting.LogEvent("ANC SignalR Connection", "Connection Reconnected");

            return Task.CompletedTask;
        }
        Task IAncHubClientConnectionEvents.OnReconnectingAsync(Exception exception)
        {
            this.reporting.LogEvent("ANC SignalR Connection", "Reconnecting...");
            if (exception != null)
                this.reporting.LogNonfatal("Reconnecting: " + exception.Message, exception);

            return Task.CompletedTask;
        }
        void IAncHubClientConnectionEvents.OnConnectError(Exception ex, TimeSpan retryIn)
        {
            // This is the same text as the VelsaVel hub version but prefixed with ANC, so start
            // failures of the two connections can be told apart in the log.
            var msg = "ANC HubConnection.Start failed. Will retry in {0:N2} minutes.".FmtInv(retryIn.TotalMinutes);
            reporting.LogNonfatal(msg, ex);
        }
    }
}
