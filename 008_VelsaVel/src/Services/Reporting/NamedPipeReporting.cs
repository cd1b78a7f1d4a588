/*
 * Wraps the server end of an outbound named pipe as a reporting service. Progress scopes are
 * handed to NamedPipeProgress with this instance as parent, and Dispose releases the pipe.
 */
using System;
using System.IO.Pipes;

namespace VelsaVel.Services.Reporting
{
    public sealed class NamedPipeReporting : IReportingService, IDisposable
    {
        private readonly NamedPipeServerStream outputPipeStream;

        public NamedPipeReporting( String pipeName )
        {
            if( pipeName == null ) throw new ArgumentNullException(nameof(pipeName));

            // The server end is write-only and allows at most one instance. It uses message mode,
            // so each write reaches a reader as a separate message. Constructing it does not wait
            // for a client.
            this.outputPipeStream = new NamedPipeServerStream( pipeName, PipeDirection.Out, 1, PipeTransmissionMode.Message );
        }

        public void Dispose()
        {
            this.outputPipeStream.Dispose();
        }

        public IScopedProgress<String> CreateProgressLogger(String name)
        {
            return new NamedPipeProgress( parent: this, name: name );
        }

        public void LogEvent(string message)
        {
            throw new NotImplementedException();
        }

        public void LogFatal(string message)
        {
            throw new NotImplementedException();
        }

        public void LogFatal(string message, Exception exception)
        {
            throw new NotImplementedException();
        }

        public void LogNonfatal(string message)
        {
            throw new NotImplementedException();
        }

        public void LogNonfatal(string message, Exception exception)
        {
            throw new NotImplementedException();
        }

        public IReportingService WithLabel(string label)
        {
            throw new NotImplementedException();
        }
    }
}
