using System;
using System.Threading;
using System.Threading.Tasks;

namespace VelsaVel.Services.DalrevoWebServices.SignalR
{
    /// <summary>
    /// A connection to the Dalrevo SignalR hub, started and stopped by the service loop, through
    /// which the hub's server methods are called.
    /// </summary>
    public interface ISignalRClient : IAsyncDisposable
    {
        Task StartAsync(CancellationToken cancellationToken);

        Task StopAsync(CancellationToken cancellationToken);

        IVelsaVelServerHub ServerHub { get; }
    }
}
