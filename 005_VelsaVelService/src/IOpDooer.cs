/*
 * Contract for running one kind of queued op, and for being told when the loop starts waiting.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using VelsaVel.Model;

namespace VelsaVel.Service
{
    public interface IOpDooer<TOp>
        where TOp : class, IOp
    {
        void OnStartingWaitForNextOp(TimeSpan interval);
        Task DoOpAsync(TOp op, CancellationToken cancellationToken);
    }
}
