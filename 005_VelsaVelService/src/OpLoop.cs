/*
 * Runs ops of one family serially from a bounded queue, waking on whichever comes first of three
 * sources: a queued op, the poll interval elapsing, or an out-of-band break signal. InitAsync runs
 * the family's setup op directly and then queues its initial ops; LoopAsync waits on all three
 * sources at once and runs periodic ops when the interval wins, the next queued op when one
 * arrives, and a clear or signalled op when the break fires. A flag under a lock lets only one of
 * the setup run or LoopAsync execute at a time, and the same lock guards the replaceable break
 * task source.
 */
using System;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using VelsaVel.Service.Ops;
using VelsaVel.Services.Reporting;

namespace VelsaVel.Service
{
    internal static class OpLoopOptions
    {
        /// <summary>
        /// One options object shared by every OpLoop: capacity 255 with the default Wait full mode,
        /// so a TryWrite to a full channel returns false rather than dropping an item; SingleReader
        /// holds because the isLooping guard allows one loop at a time.
        /// </summary>
        public static readonly BoundedChannelOptions ChannelOpts = new BoundedChannelOptions(capacity: 255) { SingleReader = true };
    }

    public sealed class OpLoop<TOp> where TOp : class, IOp
    {
        /// <summary>
        /// Set by SetIsLooping and cleared by EndIsLooping, both under lockObj.
        /// </summary>
        private bool isLooping = false;
        private readonly object lockObj = new object();
        private readonly Channel<TOp> channel;
        /// <summary>
        /// Completed at most once per break and then swapped for a fresh source by ResetBreakWait,
        /// so a fired break does not keep winning later waits.
        /// </summary>
        private TaskCompletionSource<TOp> breakWaitTaskSource = new TaskCompletionSource<TOp>();
        private readonly IOpFamily<TOp> opFamily;

        public OpLoop(IOpFamily<TOp> opFamily, TimeSpan interval)
        {
            this.opFamily = opFamily ?? throw new ArgumentNullException(nameof(opFamily));

            if (interval <= TimeSpan.Zero)
            {
                throw new ArgumentOutOfRangeException(nameof(interval), actualValue: interval, "Poll interval must be greater than zero.");
            }

            this.PollInterval = interval;
            this.channel = Channel.CreateBounded<TOp>(OpLoopOptions.ChannelOpts, OnItemDropped);
        }

        public TimeSpan PollInterval { get; private set; }

        public void SetInterval(TimeSpan value)
        {
            if (value <= TimeSpan.Zero)
            {
                throw new ArgumentOutOfRangeException(nameof(value), actualValue: value, "Poll interval must be greater than zero.");
            }

            // LoopAsync reads PollInterval at the start of each wait, so a new value applies from
            // the next wait, not to the delay already running.
            this.PollInterval = value;
        }

        private void OnItemDropped(TOp op)
        {
        }

        private void SetIsLooping()
        {
            lock (lockObj)
            {
                if (isLooping)
                {
                    // A second concurrent caller gets this exception rather than becoming a second
                    // reader on a single-reader channel.
                    throw new InvalidOperationException($"Another thread/Task is currently executing this instance's {nameof(LoopAsync)} method.");
                }

                isLooping = true;
            }
        }

        private void EndIsLooping()
        {
            lock (lockObj)
            {
                isLooping = false;
            }
        }

        public async Task InitAsync(IOpDooer<TOp> dooer, IProgress<string> progress, CancellationToken cancellationToken)
        {
            if (dooer is null) throw new ArgumentNullException(nameof(dooer));

            var singletonSetupOp = opFamily.SetupOp;

            if (singletonSetupOp is not null)
            {
                // The setup op runs under the looping guard, so it cannot overlap a running
                // LoopAsync.
                SetIsLooping();

                try
                {
                    await dooer.DoOpAsync(singletonSetupOp.AsBaseOp, progress, cancellationToken).ConfigureAwait(false);
                }
                finally
                {
                    EndIsLooping();
                }
            }

            foreach (var singleton in opFamily.InitialOps)
            {
                // RequireEnqueue throws when the channel is full, so more initial ops than free
                // capacity abort InitAsync partway through.
                RequireEnqueue(singleton.AsBaseOp);
            }
        }

        public async Task LoopAsync(IOpDooer<TOp> dooer, CancellationToken cancellationToken)
        {
            if (dooer is null) throw new ArgumentNullException(nameof(dooer));

            var reader = this.channel.Reader;
            SetIsLooping();

            try
            {
                // Started once before the loop and replaced only after its op has been consumed,
                // so a read still pending when the interval or break wins is reused on the next
                // pass rather than abandoned.
                var opTask = reader.ReadAsync(cancellationToken).AsTask();

                while (!cancellationToken.IsCancellationRequested)
                {
                    TimeSpan interval = PollInterval;
                    
                    // Skipped when an op is already waiting, since WhenAny then returns at once.
                    if (!opTask.IsCompleted) { dooer.OnStartingWaitForNextOp(interval); }
                    
                    Task intervalTask = Task.Delay(interval, cancellationToken);
                    // Fetched under the lock on each pass, so a break signalled while the previous
                    // op was running is seen now.
                    Task breakOutTask = GetBreakWaitTask();

                    Task whoWon = await Task.WhenAny(opTask, intervalTask, breakOutTask).ConfigureAwait(false);

                    if (whoWon == intervalTask)
                    {
                        foreach (var periodicOp in opFamily.IntervalOps)
                        {
                            // Interval ops run in their listed order, each awaited before the
                            // next, with no progress sink.
                            await dooer.DoOpAsync(periodicOp.AsBaseOp, progress: null, cancellationToken).ConfigureAwait(false);
                        }
                    }
                    else if (whoWon == opTask)
                    {
                        // IMPORTANT: IT IS CRITICAL that we await the Op here, otherwise they'll queue up. In other words, each Op type must be executed serially.
                        var op = await opTask.ConfigureAwait(false);
                        await dooer.DoOpAsync(op, progress: null, cancellationToken).ConfigureAwait(false);
                        opTask = reader.ReadAsync(cancellationToken).AsTask();
                    }
                    else if (whoWon == breakOutTask)
                    {
                        // The break task has completed, so reading its result does not block; the
                        // source is swapped before the op runs so a new BreakWait is recorded for
                        // a later pass.
                        var op = ResetBreakWait();

                        switch (op)
                        {
                            // A null result runs nothing and only restarts the wait with a fresh
                            // interval.
                            case null: continue;
                            default:
                                {
                                    // Only the family's ClearChannelOp empties the queue; any
                                    // other signalled op runs once, like a queued op.
                                    if (opFamily.ClearChannelOp.Equals(op))
                                    {
                                        reader.Clear();
                                        break;
                                    }
                                    else
                                    {
                                        await dooer.DoOpAsync(op, progress: null, cancellationToken).ConfigureAwait(false);
                                        break;
                                    }
                                }
                        }

                    }
                    else
                    {
                        // Should never happen.
                        throw new InvalidOperationException("This branch should never be taken.");
                    }
                }
            }
            finally
            {
                EndIsLooping();
            }
        }

        private TOp ResetBreakWait()
        {
            TOp op;

            lock (lockObj)
            {
                // Reading the result and replacing the source under one lock means a BreakWait
                // arriving at the same moment targets the new source, not the spent one.
                static TOp getResult(TaskCompletionSource<TOp> tcs) => tcs.Task.Result;

                op = getResult(breakWaitTaskSource);
                breakWaitTaskSource = new TaskCompletionSource<TOp>();
            }

            return op;
        }

        private Task GetBreakWaitTask()
        {
            lock (lockObj)
            {
                return breakWaitTaskSource.Task;
            }
        }

        private void BreakWait(TOp op)
        {
            lock (lockObj)
            {
                // TrySetResult ignores any further signal until the loop resets the source, so
                // only the first op of a burst is seen.
                breakWaitTaskSource.TrySetResult(op);
            }
        }

        public void Clear()
        {
            var reader = channel.Reader;

            if (reader.CanCount)
            {
                // An empty queue returns without waking the loop.
                if (reader.Count == 0) { return; }
                // The clearing itself is done by the loop through the break signal, which keeps
                // the channel to its single reader.
                BreakWait(opFamily.ClearChannelOp.AsBaseOp);
            }
            else
            {
                throw new InvalidOperationException($"Cannot {nameof(Clear)} a {nameof(Channel)}'s reader that {nameof(ChannelReader<TOp>.CanCount)} = false.");
            }
        }

        public bool TryEnqueue(TOp op)
        {
            if (op is null) throw new ArgumentNullException(nameof(op));

            // Returns false instead of waiting when the bounded channel is full.
            return channel.Writer.TryWrite(op);
        }

        public bool TryEnqueue(TOp op, IReportingService reporting)
        {
            if (op is null) throw new ArgumentNullException(nameof(op));
            if (reporting is null) throw new ArgumentNullException(nameof(reporting));

            bool success = TryEnqueue(op);

            if (!success)
            {
                // A failed enqueue is only logged here; the caller decides what to do with the
                // false result.
                reporting.LogNonfatal($"Failed to enque {op.ShortName}.");
            }

            return success;
        }

        public void RequireEnqueue(TOp op)
        {
            if (op is null) throw new ArgumentNullException(nameof(op));

            if (!TryEnqueue(op))
            {
                string msg;

                if (channel.Reader.CanCount)
                {
                    // The count is read after the failed write and may already differ from the
                    // count at the moment of failure.
                    msg = $"Failed to enqueue new {typeof(TOp).Name}. There are {channel.Reader.Count:N0} items in the {nameof(Channel)}.";
                }
                else
                {
                    msg = $"Failed to enqueue new {typeof(TOp).Name}. There are an unknown number of items in the {nameof(Channel)}.";
                }

                throw new InvalidOperationException(msg);
            }
        }
    }
}
