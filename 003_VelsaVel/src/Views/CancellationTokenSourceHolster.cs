/*
 * Tracks at most one cancellable operation at a time and exposes a cancel command that is enabled
 * only while that operation can still be cancelled. Begin creates a token source and returns a
 * disposable handle; disposing the handle calls End, which disposes the source and clears it.
 * Cancel signals the source but leaves it current until End runs. A lock guards the shared fields,
 * and the command is notified after each change, outside the lock.
 */
using CommunityToolkit.Mvvm.Input;

using System;
using System.Threading;

namespace VelsaVel.Views
{
    public sealed class CancellationTokenSourceHolster
    {
        private CancellationTokenSource currentCts;
        private bool canCancel;
        private readonly object lockObj = new();

        public CancellationTokenSourceHolster()
        {
            CancelCommand = new RelayCommand(Cancel, CancelCommandCanExecute);
        }

        public RelayCommand CancelCommand { get; }

        public HolsteredCancellationTokenSource Begin(out CancellationTokenSource cts)
        {
            lock (lockObj)
            {
                // Begin throws if the previous handle has not been disposed yet, so each Begin
                // must be paired with disposing its handle.
                if (currentCts is not null)
                    throw new InvalidOperationException("The previous operation did not complete.");

                currentCts = new CancellationTokenSource();
                cts = currentCts;
                canCancel = true;
            }
            CancelCommand.NotifyCanExecuteChanged();
            return new HolsteredCancellationTokenSource(this);
        }

        internal void End()
        {
            lock (lockObj)
            {
                if (currentCts is null)
                    throw new InvalidOperationException("There is no current operation.");

                currentCts.Dispose();
                currentCts = null;
                canCancel = false;
            }
            CancelCommand.NotifyCanExecuteChanged();
        }

        public void Cancel()
        {
            lock (lockObj)
            {
                if (currentCts is null)
                    throw new InvalidOperationException("There is no current operation.");

                currentCts.Cancel();
                canCancel = false;
            }
            CancelCommand.NotifyCanExecuteChanged();
        }

        public bool CancelCommandCanExecute()
        {
            return canCancel;
        }
    }
}
