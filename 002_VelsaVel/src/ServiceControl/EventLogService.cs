/*
 * Reads entries from Windows event logs for a date range and turns the matching ones into
 * EventViewerItem objects. GetEventsAsync runs one GetEvents call per predicate on the thread pool
 * and joins the results in predicate order, without sorting them by time. GetEvents opens the
 * named log if it exists and picks one of two scans. A backward scan from the newest entry is used
 * when the range reaches today; a binary search for both range ends is used when the range lies
 * wholly in the past. Cancellation stops scanning and returns what was collected so far instead of
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Eventing.Reader;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Sfcd.Utility;
using VelsaVel.Services.WindowsEventLog;
using EventLevel = VelsaVel.Services.WindowsEventLog.EventLevel;

namespace VelsaVel.ServiceControl
{
    /// <inheritdoc cref="IEventLogService" />
    public sealed class EventLogService : IEventLogService
    {
        /// <summary>
        /// Values that BinarySearchEventLog returns in place of an index. Both are negative, so
        /// neither can be mistaken for a real entry index.
        /// </summary>
        private const Int32 BINARY_SEARCH_NO_RESULTS = -1;
        private const Int32 BINARY_SEARCH_CANCELLED = -2;

        public EventLogService() {} // NOP.

        /// <summary>🔗 Interface impl.</summary>
        public async Task<IReadOnlyList<EventViewerItem>> GetEventsAsync( IReadOnlyCollection<EventLogPredicate> predicates, DateTime from, DateTime toExcl, CancellationToken cancellationToken )
        {
            Trace.WriteLine( FormattableString.Invariant( $"{nameof( GetEventsAsync )}(): Start, Thread: {Thread.CurrentThread.ManagedThreadId}" ) );
            Stopwatch sw = Stopwatch.StartNew();

            // Each predicate gets its own task and its own result list, so no list is shared
            // between threads.
            List<Task<IReadOnlyList<EventViewerItem>>> itemTasks = predicates.Select(
                p => Task.Run(
                    () => GetEvents( p, from, toExcl, cancellationToken )
                )
            ).ToList();

            // If any task throws, the awaited WhenAll rethrows and no partial result is returned.
            IReadOnlyList<EventViewerItem>[] eventArrays = await Task.WhenAll( itemTasks ).ConfigureAwait( false );

            List<EventViewerItem> items = eventArrays.SelectMany( r => r ).ToList();

            sw.Stop();

            Trace.WriteLine( FormattableString.Invariant( $"{nameof( GetEventsAsync )}(): Done all, Thread: {Thread.CurrentThread.ManagedThreadId}, Time: {sw.ElapsedMilliseconds:N0}ms" ) );
            return items;
        }

        private IReadOnlyList<EventViewerItem> GetEvents( EventLogPredicate predicate, DateTime from, DateTime toExcl, CancellationToken cancellationToken )
        {
            List<EventViewerItem> items = new List<EventViewerItem>();

            Stopwatch sw = Stopwatch.StartNew();
            Trace.WriteLine( FormattableString.Invariant( $"{nameof( GetEvents )}( \"{predicate.EventLogName}\" ): Started, Thread: {Thread.CurrentThread.ManagedThreadId}" ) );

            // A log name that does not exist on this machine yields an empty list rather than an
            // error.
            if( EventLog.Exists( predicate.EventLogName ) )
            {
                using( EventLog log = new EventLog( predicate.EventLogName ) )
                {
                    // Compares against local midnight today. For example, a toExcl of tomorrow's
                    // midnight takes the backward scan, while a toExcl of yesterday takes the
                    // binary search.
                    if( toExcl >= DateTime.Now.Date )
                    {
                        Trace.WriteLine( FormattableString.Invariant( $"{nameof( GetEvents )}( \"{predicate.EventLogName}\" ): Using {nameof( GetEventsInReverseOrderUntilDate )}." ) );
                        GetEventsInReverseOrderUntilDate( log, predicate, items, from, cancellationToken );
                    }
                    else
                    {
                        Trace.WriteLine( FormattableString.Invariant( $"{nameof( GetEvents )}( \"{predicate.EventLogName}\" ): Using {nameof( GetEventsBetweenDatesUsingBinarySearch )}." ) );
                        GetEventsBetweenDatesUsingBinarySearch( log, predicate, items, from, toExcl, cancellationToken );
                    }
                }
            }

            sw.Stop();
            Trace.WriteLine( FormattableString.Invariant( $"{nameof( GetEvents )}( \"{predicate.EventLogName}\" ): {( cancellationToken.IsCancellationRequested ? "Cancelled" : "Completed" )}, Thread: {Thread.CurrentThread.ManagedThreadId}, Count: {items.Count:N0}, Time: {sw.ElapsedMilliseconds:N0}ms" ) );
            return items;
        }

        private static void GetEventsInReverseOrderUntilDate( EventLog log, EventLogPredicate predicate, List<EventViewerItem> items, DateTime oldestDateTime, CancellationToken cancellationToken )
        {
            // Walks from the newest index downwards and stops at the first entry older than
            // oldestDateTime. This relies on the entries being stored in ascending time order.
            for( Int32 i = log.Entries.Count - 1; i >= 0; i-- )
            {
                if( cancellationToken.IsCancellationRequested ) break;

                EventLogEntry entry = log.Entries[i];

                if( entry.TimeGenerated < oldestDateTime ) break;

                if( predicate.Match( entry ) )
                {
                    EventViewerItem item = CreateEventViewerItem( log.Log, entry );
                    items.Add( item );
                }
            }
        }

        private static void GetEventsBetweenDatesUsingBinarySearch( EventLog log, EventLogPredicate predicate, List<EventViewerItem> items, DateTime from, DateTime to, CancellationToken cancellationToken )
        {
            Stopwatch sw = Stopwatch.StartNew();

            EventLogEntryCollection entries = log.Entries;
            Int32 listLength = entries.Count;

            // Both ends are located by time, which requires the entries to be ordered by
            // TimeGenerated. If either search is cancelled, nothing is added.
            Int32 startIndex = BinarySearchEventLog( entries, from, cancellationToken );
            if( startIndex == BINARY_SEARCH_CANCELLED ) return;
            TimeSpan startSearchTime = sw.Elapsed;

            sw.Restart();
            Int32 endIndex = BinarySearchEventLog( entries, to, cancellationToken );
            if( endIndex == BINARY_SEARCH_CANCELLED ) return;
            TimeSpan endSearchTime = sw.Elapsed;
            sw.Stop();
            Trace.WriteLine( FormattableString.Invariant( $"{nameof( GetEvents )}( \"{predicate.EventLogName}\" ): Binary search. Range start: {from:s} == {startIndex:N0} ({(int)startSearchTime.TotalMilliseconds:N0}ms), Range end: {to:s} == {endIndex:N0} ({(int)endSearchTime.TotalMilliseconds:N0}ms). Events: [0 - {listLength - 1:N0}]." ) );

            // BinarySearchEventLog returns NO_RESULTS only for an empty log. In that case the
            // range becomes 0 to -1 and the loop below runs zero times.
            if( startIndex == BINARY_SEARCH_NO_RESULTS ) startIndex = 0;
            if( endIndex == BINARY_SEARCH_NO_RESULTS ) endIndex = listLength - 1;

            sw.Restart();

            // endIndex is inclusive, so the entry the search landed on for the end time is also
            // tested.
            for( Int32 i = startIndex; i <= endIndex; i++ )
            {
                if( cancellationToken.IsCancellationRequested ) return;
                EventLogEntry entry = entries[i];

                if( predicate.Match( entry ) )
                {
                    EventViewerItem item = CreateEventViewerItem( log.Log, entry );
                    items.Add( item );
                }
            }

            sw.Stop();
            Trace.WriteLine( FormattableString.Invariant( $"{nameof( GetEvents )}( \"{predicate.EventLogName}\" ): Range copy of {items.Count:N0} items complete. Took {sw.ElapsedMilliseconds:N0}ms." ) );
        }

        /// <returns><see cref="BINARY_SEARCH_CANCELLED"/> if cancelled. <see cref="BINARY_SEARCH_NO_RESULTS"/> if no results. Else a valid event index.</returns>
        private static Int32 BinarySearchEventLog( EventLogEntryCollection entries, DateTime target, CancellationToken cancellationToken )
        {
            // Returns the index of an entry whose time equals target; otherwise it returns the
            // last probed index, which sits next to where target would fit. Example with times 10,
            // 20, 30, 40 and target 25: mid 1 (20 < 25) moves min to 2, then mid 2 (30 > 25) moves
            // max to 1, the loop ends, and the result is 2. Target 5 gives 0 and target 50 gives
            // 3.
            if( entries.Count == 0 ) return BINARY_SEARCH_NO_RESULTS;

            Int32 minIdx = 0;
            Int32 maxIdx = entries.Count - 1;
            Int32 mid = -1;

            while( minIdx <= maxIdx )
            {
                if( cancellationToken.IsCancellationRequested ) return BINARY_SEARCH_CANCELLED;

                mid = ( minIdx + maxIdx ) / 2;
                Int32 cmp = entries[mid].TimeGenerated.CompareTo( target );

                if( cmp < 0 )
                {
                    minIdx = mid + 1;
                }
                else if( cmp > 0 )
                {
                    maxIdx = mid - 1;
                }
                else
                {
                    return mid;
                }
            }

            // If we exit the while () loop without finding an exact match, we'll end up with mid == last mid.
            return mid;
        }

        /// <summary>
        /// Copies the entry's fields one to one; the log name is passed in separately.
        /// </summary>
        public static EventViewerItem CreateEventViewerItem( String logName, EventLogEntry entry )
        {
            return new EventViewerItem(
                machine: entry.MachineName,
                logName: logName,
                source: entry.Source,
                taskCategory: entry.Category,
                eventId: entry.InstanceId,
                recordId: entry.Index,
                level: ToEventLevel( entry.EntryType ),
                formattedMessage: entry.Message,
                created: entry.TimeGenerated
            );
        }

        /// <summary>Audit entries and any value outside the defined ones show as Informational.</summary>
        private static EventLevel ToEventLevel( EventLogEntryType entryType )
        {
            switch( entryType )
            {
                case EventLogEntryType.Error:   return EventLevel.Error;
                case EventLogEntryType.Warning: return EventLevel.Warning;
                default:                        return EventLevel.Informational;
            }
        }
    }
}
