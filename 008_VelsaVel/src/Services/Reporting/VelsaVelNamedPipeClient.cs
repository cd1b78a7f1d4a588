/*
 * Holds the client end of a named pipe on the local machine and releases it on Dispose.
 */
using System;
using System.IO.Pipes;
using System.Security.Principal;

namespace VelsaVel.Services.Reporting
{
    public sealed class VelsaVelNamedPipeClient : IDisposable
    {
        private const String LOCALHOST = ".";

        private readonly System.IO.Pipes.NamedPipeClientStream pipeClientStream;

        public VelsaVelNamedPipeClient(String pipeName)
        {
            // The client requests ReadData plus WriteAttributes, which is the right needed to
            // change the pipe's read mode. It uses no impersonation and is not inheritable, and
            // constructing it does not connect.
            this.pipeClientStream = new NamedPipeClientStream( LOCALHOST, pipeName, PipeAccessRights.ReadData|PipeAccessRights.WriteAttributes, PipeOptions.None, TokenImpersonationLevel.None, System.IO.HandleInheritability.None );
        }

        public void Dispose()
        {
            this.pipeClientStream.Dispose();
        }
    }
}
