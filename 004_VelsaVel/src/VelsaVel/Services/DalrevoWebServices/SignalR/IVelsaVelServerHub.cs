/*
 * Declares one server hub call that sends a numeric token and a message, cancellably.
 */
using System.Threading;
using System.Threading.Tasks;

namespace VelsaVel.Services.DalrevoWebServices.SignalR
{
    public interface IVelsaVelServerHub
    {
        Task PongAsync(long token, string message, CancellationToken cancellationToken);
    }
}
