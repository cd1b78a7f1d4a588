/*
 * Sends each logging call to a fixed list of child services, in list order, and builds progress
 * scopes and labelled copies that reach the children the same way. Disposal can also dispose the
 * children, and it then empties the list so later calls do nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Sfcd.Utility;

namespace VelsaVel.Services.Reporting
{
    /// <summary>Threadsafe. Writes the same log message to all child <see cref="IReportingService"/> instances given in its constructor.</summary>
    public sealed class MulticastReportingService : IReportingService, IDisposable
    {
        private readonly IReadOnlyList<IReportingService> services;
        private readonly bool disposeChildren;
        private bool isDisposed;

        public MulticastReportingService(IEnumerable<IReportingService> services, Boolean disposeChildren)
        {
            if( services == null ) throw new ArgumentNullException(nameof(services));

            // The services are copied into a List, so later changes to the caller's sequence have
            // no effect, and the cast to List in Dispose holds.
            this.services = services.ToList();
            this.disposeChildren = disposeChildren;
        }

        /// <summary>
        /// Children are disposed only when disposeChildren is set, and only those that implement
        /// IDisposable. Clearing the list turns later log calls into no-ops, and isDisposed makes a
        /// second Dispose do nothing.
        /// </summary>
        public void Dispose()
        {
            if(isDisposed) return;

            if(disposeChildren)
            {
                foreach(IReportingService svc in services)
                {
                    if(svc is IDisposable disp)
                    {
                        disp.Dispose();
                    }
                }
            }
            ((List<IReportingService>)services).Clear();

            isDisposed = true;
        }
        
        /// <summary>
        /// Children are called one at a time, so an exception from one stops the loop and the later
        /// children miss that message.
        /// </summary>
        public void LogEvent(String message)
        {
            foreach(IReportingService svc in this.services)
            {
                svc.LogEvent(message);
            }
        }

        public void LogNonfatal(String message)
        {
            foreach(IReportingService svc in this.services)
            {
                svc.LogNonfatal(message);
            }
        }

        public void LogNonfatal(String message, Exception exception)
        {
            foreach(IReportingService svc in this.services)
            {
                svc.LogNonfatal( message, exception );
            }
        }

        public void LogFatal(String message)
        {
            foreach(IReportingService svc in this.services)
            {
                svc.LogFatal(message);
            }
        }

        public void LogFatal(String message, Exception exception)
        {
            foreach(IReportingService svc in this.services)
            {
                svc.LogFatal( message, exception );
            }
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            foreach(IReportingService svc in this.services)
            {
                sb.AppendLine( svc.ToString() );
            }
            return sb.ToString();
        }

        public IScopedProgress<String> CreateProgressLogger(String name)
        {
            // One child scope is made per service and combined in a MulticastScopedProgress that
            // shares this instance's disposeChildren setting.
            IEnumerable<IScopedProgress<String>> children = this.services.Select( s => s.CreateProgressLogger( name ) );

            MulticastScopedProgress result = new MulticastScopedProgress(
                name: name,
                children: children,
                disposeChildren: disposeChildren
            );

            // We do this so we can confirm the progress scope "#Entered" message
            ((IProgress<String>)result).Report( "New progress scope: \"" + name + "\"" );

            return result;
        }

        public IReportingService WithLabel(String label)
        {
            // The labelled children are new objects made for the copy, so the copy always owns and
            // disposes them, whatever this instance's setting.
            return new MulticastReportingService( this.services.Select( svc => svc.WithLabel( label ) ).ToList(), disposeChildren: true );
        }
    }
}
