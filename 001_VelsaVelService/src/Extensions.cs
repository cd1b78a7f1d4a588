/*
 * Extension methods that log a message with an exception. They pass both to the service's
 * exception reporter when it has one, and otherwise append the exception's text to the message.
 */
using Sfcd.Utility;
using System;

namespace VelsaVel.Service
{
    public static class Extensions
    {
        public static void LogFatal(this IReportingService service, string message, Exception exception)
        {
            if (service == null)
            {
                // Checked explicitly because an extension method can be called on a null
                // reference.
                throw new ArgumentNullException(nameof(service));
            }
            if (service.Exceptions != null)
            {
                service.Exceptions.LogFatal(message, exception);
            }
            else
            {
                // A null exception gives an empty suffix, so the message is still logged, followed
                // by a line break.
                var exceptionMessage = exception != null ? exception.WriteTo() : string.Empty;
                service.LogNonfatal(message + "\r\n" + exceptionMessage);
            }
        }

        public static void LogNonfatal(this IReportingService service, string message, Exception exception)
        {
            if (service == null)
            {
                throw new ArgumentNullException(nameof(service));
            }
            if (service.Exceptions != null)
            {
                service.Exceptions.LogNonfatal(message, exception);
            }
            else
            {
                var exceptionMessage = exception != null ? exception.WriteTo() : string.Empty;
                service.LogNonfatal(message + "\r\n" + exceptionMessage);
            }
        }
    }
}
