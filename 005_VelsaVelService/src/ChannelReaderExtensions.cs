/*
 * Extension methods for draining a System.Threading.Channels reader. ReadBatchesAsync waits until
 * data is available, then uses Flush to take every item buffered at that moment and yields them as
 * one materialized batch. Flush, Clear and FlushToList never wait; each reads with TryRead until
 * it fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;

namespace VelsaVel.Service
{
    public static class ChannelReaderExtensions
    {
        /// <summary>
        /// The loop ends when WaitToReadAsync returns false, meaning the channel is completed and
        /// drained; cancelling the token throws from the wait.
        /// </summary>
        public static async IAsyncEnumerable<IEnumerable<T>> ReadBatchesAsync<T>(
            this ChannelReader<T> reader,
            [EnumeratorCancellation] CancellationToken cancellationToken = default
        )
        {
            // As in any async iterator, this check runs at the first MoveNextAsync, not when the
            // method is called.
            if (reader == null)
            {
                throw new ArgumentNullException(nameof(reader));
            }

            while (await reader.WaitToReadAsync(cancellationToken).ConfigureAwait(false))
            {
                // ToList fixes the batch before yielding, so the consumer cannot keep pulling
                // items from the channel while enumerating it; with several readers a batch can be
                // empty.
                var locals = reader.Flush().ToList();
                yield return locals;
            }
        }

        /// <summary>
        /// Lazy: nothing, not even the null check, runs until enumerated, and items written during
        /// enumeration may be included.
        /// </summary>
        public static IEnumerable<T> Flush<T>(
            this ChannelReader<T> reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException(nameof(reader));
            }

            while (reader.TryRead(out T local))
            {
                yield return local;
            }
        }

        public static void Clear<T>(
            this ChannelReader<T> reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException(nameof(reader));
            }

            while (reader.TryRead(out _))
            {
                ;
            }
        }

        public static List<T> FlushToList<T>(
            this ChannelReader<T> reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException(nameof(reader));
            }

            // Count is only a snapshot used as initial capacity; the list may still grow.
            var list = reader.CanCount ? new List<T>(reader.Count) : new List<T>();
            while (reader.TryRead(out T local))
            {
                list.Add(local);
            }

            return list;
        }
    }
}
