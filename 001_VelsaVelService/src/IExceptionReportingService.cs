/*
 * Contract for logging a message with an exception, at fatal or nonfatal level.
 */
using System;

namespace VelsaVel.Service
{
    public interface IExceptionReportingService
    {
        void LogFatal(string message, Exception exception);
        void LogNonfatal(string message, Exception exception);
    }
}
