using System;
using System.Threading.Tasks;

using Microsoft.AspNet.SignalR.Client;
using Microsoft.AspNetCore.SignalR.Client;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using VelsaVel.Data;
using VelsaVel.Services.Reporting;
using Dalrevo.Welnerex.SignalR;

using Meldanor.Utility;

namespace VelsaVel.Services.DalrevoWebServices.SignalR
{
    /// <summary>
    /// Chooses the listener from the reporting type. A console reporter gets the full console
    /// listener, and any other reporter gets one that logs only significant events.
    /// </summary>
    public static class VelsaVelHubClientConnectionEvents
    {
        /// <summary>
        /// <para>Offers some limited capability to report events for IVelsaVelHubClientConnectionEvents to a log file or database.
        /// 
        /// It is up to the user to decide which is more important: events specific to our level of the stack (such as connect events)
        /// or the rest of the events of the entire system (e.g. an unhandled exception from deep within SignalR or basic application logic).</para> 
        /// </summary>
        public static IVelsaVelHubClientConnectionEvents CreateListener(IReportingService reporting)
        {
            if (reporting is null)
            {
                throw new ArgumentNullException(nameof(reporting));
            }

            if (reporting is ConsoleReportingService consoleRept)
            {
                return new ConsoleVelsaVelHubClientConnectionEvents(consoleRept);
            }

            return new OnlySignificantClientConnectionEvents(reporting);
        }

        /// <summary>
        /// This makes the same choice for the ASP.NET Core client. Both returned types must
        /// therefore implement both listener interfaces.
        /// </summary>
        public static IAncHubClientConnectionEvents CreateAncListener(IReportingService reporting)
        {
            if (reporting is null)
            {
                throw new ArgumentNullException(nameof(reporting));
            }

            if (reporting is ConsoleReportingService consoleRept)
            {
                return new ConsoleVelsaVelHubClientConnectionEvents(consoleRept);
            }

            return new OnlySignificantClientConnectionEvents(reporting);
        }
    }

    /// <summary>
    /// Stateless singleton that ignores every event for both clients. The async members return
    /// tasks that are already complete.
    /// </summary>
    public sealed class NoopVelsaVelHubClientConnectionEvents : IVelsaVelHubClientConnectionEvents, IAncHubClientConnectionEvents
    {
        public static NoopVelsaVelHubClientConnectionEvents Instance { get; } = new NoopVelsaVelHubClientConnectionEvents();

        private NoopVelsaVelHubClientConnectionEvents() { }

        void IVelsaVelHubClientConnectionEvents.OnClosed() { }

        void IVelsaVelHubClientConnectionEvents.OnConnectionSlow() { }

        void IVelsaVelHubClientConnectionEvents.OnError(Exception ex) { }

        void IVelsaVelHubClientConnectionEvents.OnMessageReceived(JToken json) { }

        void IVelsaVelHubClientConnectionEvents.OnReconnected() { }

        void IVelsaVelHubClientConnectionEvents.OnReconnecting() { }

        void IVelsaVelHubClientConnectionEvents.OnStateChange(string hubUri, string? transportName, VelsaVelHubClientConnectionState oldState, VelsaVelHubClientConnectionState newState) { }

        void IVelsaVelHubClientConnectionEvents.OnConnectError(Exception ex, TimeSpan retryIn) { }

        Task IAncHubClientConnectionEvents.OnClosedAsync(Exception? exception)
        {
            return Task.CompletedTask;
        }

        Task IAncHubClientConnectionEvents.OnReconnectedAsync(string? str)
        {
            return Task.CompletedTask;
        }

        Task IAncHubClientConnectionEvents.OnReconnectingAsync(Exception? exception)
        {
            return Task.CompletedTask;
        }

        void IAncHubClientConnectionEvents.OnConnectError(Exception ex, TimeSpan retryIn) { }
    }
}
