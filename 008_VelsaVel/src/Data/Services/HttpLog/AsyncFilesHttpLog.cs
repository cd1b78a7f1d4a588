/*
 * Declares an IHttpLog implementation holding a log directory, a request record type, and request
 * and response file types implementing IChannelFile, the latter exposing a FileStream.
 */
#nullable enable

using System.IO;
using System.Net.Http;

namespace VelsaVel.Data.Services.HttpLog
{
    public sealed class AsyncFilesHttpLog : IHttpLog
    {
        private readonly DirectoryInfo logDir;
    }

    public readonly struct LoggedRequest
    {
        public LoggedRequest()
        {
        }
    }

    public readonly struct RequestsFile : IChannelFile
    {
    }

    public readonly struct ResponsesFile : IChannelFile
    {
        public FileStream Stream { get; }
    }
}
