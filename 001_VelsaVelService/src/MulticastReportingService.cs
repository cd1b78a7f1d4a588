/*
 * Passes every logging call on to a list of reporting services, in list order. It acts as its own
 * exception reporter. Calls with an exception reach each child through the extension methods, so
 * each child uses its own exception reporter or the text fallback. Dispose disposes the children
 * only if asked to, then empties the list, so later calls log nowhere.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace VelsaVel.Service
{
    public sealed class MulticastReportingService : IReportingService, IDisposable, IExceptionReportingService
    {
        private readonly bool disposeChildren;
        private readonly IList<IReportingService> services;

        public MulticastReportingService(IEnumerable<IReportingService> services, bool disposeChildren)
        {
            this.disposeChildren = disposeChildren;
            // Copied to a list so that later changes to the given sequence do not change the
            // targets. A null sequence throws here.
            this.services = services.ToList();
        }

        IExceptionReportingService IReportingService.Exceptions => this;

        public void Dispose()
        {
            if (disposeChildren)
            {
                foreach (var service in services)
                {
                    service.Dispose();
                }
            }
            services.Clear();
        }

        public void LogEvent(string message)
        {
            foreach (var service in services)
            {
                service.LogEvent(message);
            }
        }

        public void LogFatal(string message)
        {
            foreach (var service in services)
            {
                service.LogFatal(message);
            }
        }

        public void LogFatal(string message, Exception exception)
        {
            foreach (var service in services)
            {
                // Resolves to the extension method, since IReportingService itself has no
                // two-argument LogFatal.
                service.LogFatal(message, exception);
            }
        }

        public void LogNonfatal(string message)
        {
            foreach (var service in services)
            {
                service.LogNonfatal(message);
            }
        }

        public void LogNonfatal(string message, Exception exception)
        {
            foreach (var service in services)
            {
                service.LogNonfatal(message, exception);
            }
        }

        public override string ToString()
        {
            var builder = new StringBuilder();
            foreach (var service in services)
            {
                // Adds one line per child, so an empty list gives an empty string.
                builder.AppendLine(service.ToString());
            }
            return builder.ToString();
        }
    }
}
