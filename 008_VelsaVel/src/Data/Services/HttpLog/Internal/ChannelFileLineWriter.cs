/*
 * Pairs a target file and text encoding with a bounded in-memory channel of T items, one channel
 * per instance.
 */
#nullable enable

using System;
using System.IO;
using System.Text;
using System.Threading.Channels;

namespace VelsaVel.Data.Services.HttpLog.Internal
{
    internal sealed class ChannelFileLineWriter<T>
    {
        const Int32 BOUNDED_CHANNEL_CAPACITY = 4096;

        /// <summary>
        /// Shared by all instances: the queue holds up to 4096 items, and any number of writers may
        /// post while only one reader may consume.
        /// </summary>
        static readonly BoundedChannelOptions _opts = new BoundedChannelOptions( capacity: BOUNDED_CHANNEL_CAPACITY )
        {
            AllowSynchronousContinuations = true,
            SingleReader = true,
            SingleWriter = false,
        };

        public ChannelFileLineWriter( FileInfo file, Encoding encoding )
        {
            this.File     = file;
            this.Encoding = encoding;
        }

        public FileInfo File { get; }
        public Encoding Encoding { get; }

        private readonly Channel<T> channel = System.Threading.Channels.Channel.CreateBounded<T>( _opts );

        public void WriteLine( String text )
        {
        }
    }
}
