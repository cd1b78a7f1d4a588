/*
 * Disposable handle returned by CancellationTokenSourceHolster.Begin. Disposing it ends the
 * holster's current operation, and a second dispose throws.
 */
using System;

namespace VelsaVel.Views
{
    public readonly struct HolsteredCancellationTokenSource : IDisposable
    {
        private readonly CancellationTokenSourceHolster holster;

        public HolsteredCancellationTokenSource(CancellationTokenSourceHolster holster)
        {
            this.holster = holster ?? throw new ArgumentNullException(nameof(holster));
        }

        public void Dispose()
        {
            holster.End();
        }
    }
}
