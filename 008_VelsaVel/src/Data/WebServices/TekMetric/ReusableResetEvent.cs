/*
 * Lets callers await a bearer token: awaiters take AsTask, one caller completes it with a token, a
 * cancellation or an exception, and BlockAwaiters swaps in a fresh source afterwards.
 */
namespace VelsaVel.Data.WebServices.TekMetric;

using System;
using System.Threading.Tasks;

public class ReusableResetEvent
{
    private TaskCompletionSource<string> tcs = new TaskCompletionSource<string>();

    public Task<string> AsTask => this.tcs.Task;

    public void UnblockAwaiters(string bearerToken)
    {
        this.tcs.SetResult(bearerToken);
    }

    public void BlockAwaiters()
    {
        // Only a completed source is replaced; tasks taken earlier keep their outcome, while later
        // awaiters block again.
        if (this.tcs.Task.IsCompleted)
        {
            this.tcs = new TaskCompletionSource<string>();
        }
    }

    public void Cancel()
    {
        if(this.tcs.Task.IsCompleted)
        {
            throw new InvalidOperationException("TaskCompletionSource is already marked as completed.");
        }

        this.tcs.SetCanceled();
    }

    public void Cancel(Exception exception)
    {
        if(this.tcs.Task.IsCompleted)
        {
            throw new InvalidOperationException("TaskCompletionSource is already marked as completed.");
        }

        this.tcs.SetException(exception);
    }
}
