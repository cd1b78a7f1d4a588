/*
 * Contract for a disposable logger with three message levels and an exception reporter that may be
 * null.
 */
using System;

namespace VelsaVel.Service
{
    public interface IReportingService : IDisposable
    {
        void LogEvent(string message);
        void LogFatal(string message);
        void LogNonfatal(string message);
        IExceptionReportingService Exceptions { get; }
    }
}
