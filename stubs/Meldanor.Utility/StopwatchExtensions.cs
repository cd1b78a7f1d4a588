// Stands in for Meldanor.Utility's Stopwatch extensions: the members this project's files call.
using System.Diagnostics;

namespace Meldanor.Utility
{
    public static class StopwatchExtensions
    {
        /// <summary>Stops the stopwatch and returns the time elapsed.</summary>
        public static TimeSpan Stop2(this Stopwatch stopwatch)
        {
            if (stopwatch == null) throw new ArgumentNullException(nameof(stopwatch));
            stopwatch.Stop();
            return stopwatch.Elapsed;
        }
    }
}
