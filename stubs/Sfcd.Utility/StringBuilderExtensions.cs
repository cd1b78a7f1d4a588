// Stands in for Sfcd.Utility's StringBuilder extensions.
using System.IO;
using System.Text;
using System.Threading;

namespace Sfcd.Utility
{
    public static class StringBuilderExtensions
    {
        /// <summary>Writes the builder's text to the writer, chunk by chunk, then flushes it.</summary>
        public static async Task WriteToTextWriterAsync(this StringBuilder sb, TextWriter writer, CancellationToken cancellationToken = default)
        {
            if (sb == null) throw new ArgumentNullException(nameof(sb));
            if (writer == null) throw new ArgumentNullException(nameof(writer));

            const int chunk = 8192;
            var buffer = new char[chunk];
            for (int i = 0; i < sb.Length; i += chunk)
            {
                cancellationToken.ThrowIfCancellationRequested();
                int count = Math.Min(chunk, sb.Length - i);
                sb.CopyTo(i, buffer, 0, count);
                await writer.WriteAsync(buffer, 0, count).ConfigureAwait(false);
            }
            await writer.FlushAsync().ConfigureAwait(false);
        }
    }
}
