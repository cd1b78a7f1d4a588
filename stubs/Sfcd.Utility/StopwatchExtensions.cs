// Stands in for Sfcd.Utility's Stopwatch extensions: read the elapsed time while stopping or restarting.
using System.Diagnostics;

namespace Sfcd.Utility
{
    public static class StopwatchExtensions
    {
        /// <summary>Returns the time elapsed so far and restarts the stopwatch from zero.</summary>
        public static TimeSpan Restart2(this Stopwatch stopwatch)
        {
            if (stopwatch == null) throw new ArgumentNullException(nameof(stopwatch));
            TimeSpan elapsed = stopwatch.Elapsed;
            stopwatch.Restart();
            return elapsed;
        }

        /// <summary>Stops the stopwatch and returns the time elapsed.</summary>
        public static TimeSpan Stop2(this Stopwatch stopwatch)
        {
            if (stopwatch == null) throw new ArgumentNullException(nameof(stopwatch));
            stopwatch.Stop();
            return stopwatch.Elapsed;
        }
    }
}
