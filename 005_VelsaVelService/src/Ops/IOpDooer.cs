/*
 * Contract for running ops of one reference-type family asynchronously, with text progress and
 * cancellation, plus a hook that is given a wait interval.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace VelsaVel.Service.Ops
{
    public interface IOpDooer<TOp> where TOp : class, IOp
    {
        void OnStartingWaitForNextOp(TimeSpan interval);

        Task DoOpAsync(TOp op, IProgress<string> progress, CancellationToken cancellationToken);
    }
}
