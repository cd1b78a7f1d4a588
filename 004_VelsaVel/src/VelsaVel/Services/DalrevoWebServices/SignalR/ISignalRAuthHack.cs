/*
 * Pairs an asynchronous, cancellable refresh step with a synchronous read of the current HTTP
 * authorization header.
 */
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace VelsaVel.Services.DalrevoWebServices.SignalR
{
    public interface ISignalRAuthHack
    {
        Task EnsureCurrentAsync(CancellationToken cancellationToken);

        AuthenticationHeaderValue GetCurrentHttpAuthHeader();
    }
}
