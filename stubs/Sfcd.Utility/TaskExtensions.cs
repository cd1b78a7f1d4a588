// Stand-in for Sfcd.Utility's Task extensions: only the members this project's files call.
using System.Threading;

namespace Sfcd.Utility
{
    public static class TaskExtensions
    {
        /// <summary>
        /// Returns a task that completes as <paramref name="task"/> does, or is canceled as soon as
        /// <paramref name="cancellationToken"/> is, without waiting for <paramref name="task"/> (which keeps running).
        /// </summary>
        public static async Task<T> WithWaitCancellation<T>(this Task<T> task, CancellationToken cancellationToken)
        {
            var canceled = new TaskCompletionSource<bool>();
            using (cancellationToken.Register(() => canceled.TrySetResult(true)))
            {
                if (await Task.WhenAny(task, canceled.Task).ConfigureAwait(false) != task)
                    throw new OperationCanceledException(cancellationToken);
            }
            return await task.ConfigureAwait(false);
        }
    }
}
