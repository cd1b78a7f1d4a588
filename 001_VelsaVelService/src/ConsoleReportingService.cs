/*
 * Writes log entries to the console, each starting with a UTC timestamp and a level tag. Warning
 * and error tags are shown in yellow and red, and the message text uses the default colors.
 */
using System;

namespace VelsaVel.Service
{
    /// <summary>
    /// A log file over stdout/stderr.
    /// </summary>
    public sealed class ConsoleReportingService : IReportingService
    {
        /// <summary>
        /// Static, so every instance shares it and the color changes and the two writes of one
        /// entry are not mixed with another thread's entry.
        /// </summary>
        private static readonly object _lock = new object();
        public void Dispose()
        {
        }

        /// <summary>
        /// Returns null, so the extension methods append the exception's text to the message
        /// instead.
        /// </summary>
        IExceptionReportingService IReportingService.Exceptions => null;

        public void LogEvent(string message)
        {
            lock (_lock)
            {
                Console.ResetColor();
                Console.Write("[{0}] [Info] ", DateTime.UtcNow);
                Console.WriteLine(message);
            }
        }

        public void LogFatal(string message)
        {
            lock (_lock)
            {
                Console.ResetColor();
                Console.ForegroundColor = ConsoleColor.Red;
                Console.Write("[{0}] [Error] ", DateTime.UtcNow);
                // Reset right after the tag so that only the tag is colored.
                Console.ResetColor();
                Console.WriteLine(message);
            }
        }

        public void LogNonfatal(string message)
        {
            lock (_lock)
            {
                Console.ResetColor();
                Console.ForegroundColor = ConsoleColor.Yellow;
                Console.Write("[{0}] [Warning] ", DateTime.UtcNow);
                Console.ResetColor();
                Console.WriteLine(message);
            }
        }
    }
}
