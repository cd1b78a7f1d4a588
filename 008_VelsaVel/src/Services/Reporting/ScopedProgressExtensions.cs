/*
 * Opens a progress scope and reports entry into it, and can run an async action inside such a
 * scope. The action's outcome becomes success, cancellation or failure, handled according to the
 * caller's error policy.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Sfcd.Utility;

namespace VelsaVel.Services.Reporting
{
    public static class ScopedProgressExtensions
    {
        public static IScopedProgress<String> CreateProgressLoggerEx(
            this IReportingService reporting,
            String                 name
        )
        {
            if( reporting == null ) throw new ArgumentNullException(nameof(reporting));

            IScopedProgress<String> progress = reporting.CreateProgressLogger(name);
            // If the entry report throws, the scope is marked failed and disposed before the
            // exception goes on, so callers never receive a scope they would have to clean up.
            try
            {
                progress.Report("#Entered");

                return progress;
            }
            catch(Exception ex)
            {
                progress.Failed( ex, "ScopedProgressExtensions.CreateProgressLoggerEx threw." );
                progress.Dispose();

                throw;
            }
        }

        public static async Task RunScopedProgressAsync<TArg>(
            this IReportingService reporting,
            String                 name,
            OpErrPolicy            policy,
            TArg                   actionArg,
            Func<TArg, IScopedProgress<String>, CancellationToken, Task> actionAsync,
            CancellationToken      cancellationToken
        ){
            if( reporting      == null ) throw new ArgumentNullException(nameof(reporting));
            if( name           == null ) throw new ArgumentNullException(nameof(name));
            if( actionAsync    == null ) throw new ArgumentNullException(nameof(actionAsync));

            // The using block disposes the scope on every exit except FailFast, which ends the
            // process before disposal runs.
            using(IScopedProgress<String> p = reporting.CreateProgressLoggerEx(name))
            {
                try
                {
                    await actionAsync( actionArg, p, cancellationToken ).ConfigureAwait(false);

                    // Completion is reported only after the action finishes without throwing. An
                    // OperationCanceledException counts as cancellation only when the caller's
                    // token requested it; one from any other source falls through to the policy
                    // switch.
                    p.SucessfullyCompleted();
                }
                catch( OperationCanceledException ex ) when( cancellationToken.IsCancellationRequested  ) // not specifically about being in a connector worker loop, but this function will likely be used in worker loops.
                {
                    // Not an error
                    p.Cancelled( ex, message: null );
                }
                catch(Exception ex)
                {
                    // LogOnly swallows the exception and returns normally. Throw rethrows the
                    // exception with its original stack after logging it.
                    switch(policy)
                    {
                    case OpErrPolicy.LogOnly:
                        p.Failed(ex, "{0} unexpectedly failed. Will log and continue.".FmtInv(name));
                        break;

                    case OpErrPolicy.FailFast:
                        String failFastMessage = "{0} unexpectedly failed. Will log and FailFast.".FmtInv(name);
                        p.Failed(ex, failFastMessage);

                        // FailFast does not return; the throw after it only ends the switch
                        // section.
                        System.Environment.FailFast( failFastMessage, ex );
                        throw;

                    case OpErrPolicy.Throw:
                        String throwMessage = "{0} unexpectedly failed. Will log and re-throw.".FmtInv(name);

                        p.Failed(ex, throwMessage);
                        throw;

                    default: throw ExhaustiveMatching.ExhaustiveMatch.Failed(policy);
                    }
                }
            }
        }

    }
}
