/*
 * Implements ISignalRClient without connecting anywhere. Start, stop and dispose complete
 * immediately, and ServerHub returns the shared no-op hub. Because the constructor is private, the
 * single Instance is the only object of this type.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace VelsaVel.Services.DalrevoWebServices.SignalR
{
    public sealed class NoopSignalRClient : ISignalRClient, IAsyncDisposable
    {
        public static NoopSignalRClient Instance { get; } = new NoopSignalRClient();

        private NoopSignalRClient() { }

        public Task StartAsync(CancellationToken cancellationToken) => Task.CompletedTask;
        public Task StopAsync(CancellationToken cancellationToken) => Task.CompletedTask;

        public IVelsaVelServerHub ServerHub => NoopVelsaVelServerHub.Instance;

        public ValueTask DisposeAsync() => default(ValueTask);
    }
}
