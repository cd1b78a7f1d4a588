/*
 * Declares one call that returns a fresh bearer token together with its UTC expiry as a named
 * tuple.
 */
using System.Threading;
using System.Threading.Tasks;
using Dalrevo.Welnerex.Dtos;

namespace VelsaVel.Services.Welnerex
{
    public interface ITokenClient
    {
        Task<(WelnerexBearerToken Token, Sfcd.Utility.UtcDateTime Expires)>
            RequestNewBearerTokenAsync(CancellationToken cancellationToken = default);
    }
}
