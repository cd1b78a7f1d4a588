using System.Threading;
using System.Threading.Tasks;

namespace VelsaVel.Services.DalrevoWebServices.SignalR
{
    /// <summary>
    /// Do-nothing stubbing for the "server hub" features, just in case this code is used against an ANC host that is unaware
    /// of the SignalR server-hub.  This will have the effect of creating a one-way-only connection for pushing invalidations
    /// to the ANC host, and no-op/gracefully-refuse any request for the ANC host to establish a connection in the opposite direction.
    /// </summary>
    public sealed class NoopVelsaVelServerHub : IVelsaVelServerHub
    {
        /// <summary>
        /// Has no state, so one shared instance does for every caller.
        /// </summary>
        public static NoopVelsaVelServerHub Instance { get; } = new NoopVelsaVelServerHub();

        private NoopVelsaVelServerHub() { }

        /// <summary>
        /// Finishes at once, so a pong sent to a host without the server hub is dropped without an
        /// error.
        /// </summary>
        Task IVelsaVelServerHub.PongAsync(long token, string message, CancellationToken cancellationToken) => Task.CompletedTask;
    }
}
