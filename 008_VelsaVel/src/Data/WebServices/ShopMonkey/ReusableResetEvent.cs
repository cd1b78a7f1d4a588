using System;
using System.Threading.Tasks;

namespace VelsaVel.Data.WebServices.ShopMonkey
{
    /// <summary>
    /// Provides a mechanism to manually enable or disable awaiting tasks.
    /// All public methods are thread safe.
    /// </summary>
    public class ReusableResetEvent
    {
        /// <summary>
        /// Public accessor of the task. `await` this to wait on <see cref="UnblockAwaiters(string)"/> 
        /// to be called. Always returns the same Task unless <see cref="BlockAwaiters()"/> is called, 
        /// in which case a new Task will be generated for subsequent calls.
        /// </summary>
        public Task<string> AsTask
            => tcs.Task;

        /// <summary>
        /// This field is replaced by BlockAwaiters, so AsTask can return a different Task over
        /// time.
        /// </summary>
        private TaskCompletionSource<string> tcs = new TaskCompletionSource<string>();

        /// <summary>
        /// Unblock all awaiters of <see cref="AsTask"/>
        /// </summary>
        public void UnblockAwaiters(string bearerToken)
        {
            // SetResult throws if the task has already completed. Call BlockAwaiters before each
            // new unblock cycle.
            tcs.SetResult(bearerToken);
        }

        /// <summary>
        /// Block all awaiters of <see cref="AsTask"/>. Any existing awaiters will stay unblocked 
        /// and unaffected (with their `await` returning immediately).
        /// </summary>
        public void BlockAwaiters()
        {
            // A task that is still pending is kept, so existing waiters stay blocked on it and are
            // not orphaned.
            if (tcs.Task.IsCompleted)
            {
                // All awaiters have already been notified and will continue.
                // So, generate a new Task so that subsequent awaiters will block on it.
                tcs = new TaskCompletionSource<string>();
            }
        }

        public void Cancel()
        {
            // The check comes first, so a repeated cancel throws this message instead of the one
            // from TaskCompletionSource.
            if (tcs.Task.IsCompleted)
                throw new InvalidOperationException("TaskCompletionSource is already marked as completed.");

            tcs.SetCanceled();
        }

        public void Cancel(Exception exception)
        {
            if (tcs.Task.IsCompleted)
                throw new InvalidOperationException("TaskCompletionSource is already marked as completed.");
            // Awaiters of AsTask receive this exception when they await.
            tcs.SetException(exception);
        }
    }
}
