/*
 * Turns newly written Windows event log records into an async stream of EventViewerItem.
 * OpenEventsStream wraps an EventLogQuery in an enumerable, and each GetAsyncEnumerator call
 * builds its own watcher-backed enumerator. The watcher callback pushes records into an unbounded
 * channel. MoveNextAsync awaits the channel, converts the record and stores it as Current. The
 * watcher is enabled only on the first MoveNextAsync, so events written before that are never
 * seen. The stream has no natural end: each MoveNextAsync returns true with a record, and it stops
 * only through cancellation or disposal, both of which surface as exceptions.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Eventing.Reader;
using System.Threading;
using System.Threading.Channels;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Linq;
using VelsaVel;

namespace VelsaVel.Services.WindowsEventLog;

public sealed class EventLogService2 : IEventLogService2
{
	IAsyncEnumerable<EventViewerItem> IEventLogService2.OpenEventsStream() => OpenEventsStream();

	/// <summary>
	/// Selects Application log events written by one ASP.NET provider.
	/// </summary>
	const string TEST_QUERY = @"
<QueryList>
	<Query Id=""0"">
		<Select Path=""Application"">
			*[System[Provider[@Name='ASP.NET 4.0.30319.0']]]
		</Select>
	</Query>
</QueryList>";

	const string VELSAVEL_QUERY = @"
<QueryList>
	<Query Id=""0"">
		<Select Path=""System"">*[EventData[Data = 'DALREVO Connector Service']] or *[EventData[Data = 'VelsaVelService']] or *[UserData[LogFileCleared[Channel = 'DALREVO Connector Service']]]</Select>
		<Select Path=""DALREVO Connector"">*</Select>
		<Select Path=""Application"">*[System[Provider[@Name='VelsaVelService']]]</Select>
	</Query>
</QueryList>";

	/// <summary>
	/// TolerateQueryErrors = false makes errors in the query fail instead of being skipped while
	/// events keep arriving.
	/// </summary>
	public EventLogService2AsyncEnumerable OpenEventsStream() => new(new EventLogQuery("EventLogNameGoesHere", PathType.LogName, TEST_QUERY)
	{
		TolerateQueryErrors = false,
	});
}

public sealed class EventLogService2AsyncEnumerable : IAsyncEnumerable<EventViewerItem>
{
	private readonly EventLogQuery query;

	public EventLogService2AsyncEnumerable(EventLogQuery query)
	{
		this.query = query ?? throw new ArgumentNullException(nameof(query));
	}

	public IAsyncEnumerator<EventViewerItem> GetAsyncEnumerator(CancellationToken cancellationToken)
	{
		return new EventLogWatcherAsyncEnumerator(query, cancellationToken);
	}
}

public sealed class EventLogWatcherAsyncEnumerator : IAsyncEnumerator<EventViewerItem>
{
	/// <summary>
	/// SingleReader and SingleWriter match the one consumer and the one watcher callback. With
	/// synchronous continuations off, the awaiting reader never resumes on the watcher's callback
	/// thread.
	/// </summary>
	static readonly UnboundedChannelOptions _opts = new()
	{
		AllowSynchronousContinuations = false,
		SingleReader = true,
		SingleWriter = true,
	};
	/// <summary>
	/// Unbounded, so TryWrite succeeds until the writer is completed. Records pile up without limit
	/// when the consumer reads slowly.
	/// </summary>
	private readonly Channel<EventRecord> eventToAsyncChannel = Channel.CreateUnbounded<EventRecord>(_opts);
	private readonly ChannelReader<EventRecord> channelReader;
	private readonly ChannelWriter<EventRecord> channelWriter;
	private readonly EventLogWatcher eventLogWatcher;
	private readonly CancellationToken cancellationToken;
	/// <summary>
	/// Read and written under lockObj in Current and MoveNextAsync. DisposeAsync sets it after
	/// leaving the lock.
	/// </summary>
	private bool isDisposed;
	private readonly object lockObj = new();
	private EventViewerItem? currentItem;

	public EventLogWatcherAsyncEnumerator(EventLogQuery query, CancellationToken cancellationToken)
	{
		if (query is null)
		{
			throw new ArgumentNullException(nameof(query));
		}

		this.cancellationToken = cancellationToken;
		channelReader = eventToAsyncChannel.Reader;
		channelWriter = eventToAsyncChannel.Writer;
		// With readExistingEvents false and no bookmark, only records written after the watcher is
		// enabled are delivered.
		eventLogWatcher = new EventLogWatcher(query, bookmark: null, readExistingEvents: false);
		// Subscribed here, but the watcher stays disabled until the first MoveNextAsync, so
		// creating an enumerator does not start watching.
		eventLogWatcher.EventRecordWritten += OnEventRecordWritten;
	}

	private void OnEventRecordWritten(object? sender, EventRecordWrittenEventArgs e)
	{
		if (e.EventException is not null)
		{
			throw new NotImplementedException("TODO: Handle " + nameof(EventRecordWrittenEventArgs) + "." + nameof(EventRecordWrittenEventArgs.EventException));
		}

		if (e.EventRecord is EventRecord evt)
		{
			// After DisposeAsync has completed the writer, TryWrite returns false and the record
			// is dropped.
			eventToAsyncChannel.Writer.TryWrite(evt);
		}
		else
		{
			// This function is only called by the C# event handler system (EventLogWatcher + EventRecordWrittenEventArgs).
			// That system either calls us with both EventException and EventRecord set or with only EventException set.
			// Therefore this branch is never taken.
			throw new InvalidOperationException("This branch will never be taken.");
		}
	}

	public EventViewerItem Current
	{
		get
		{
			lock (lockObj)
			{
				if (isDisposed)
				{
					throw new ObjectDisposedException(nameof(EventLogWatcherAsyncEnumerator));
				}
				if (currentItem is null)
				{
					throw new InvalidOperationException("No current item to return.");
				}
				return currentItem;
			}
		}
	}

	/// <summary>
	/// The lock covers only the disposed check and the lazy enable, because the code cannot await
	/// inside a lock. The wait itself and the store of the result happen in separate steps.
	/// </summary>
	public async ValueTask<bool> MoveNextAsync()
	{
		lock (lockObj)
		{
			if (isDisposed)
			{
				throw new ObjectDisposedException(nameof(EventLogWatcherAsyncEnumerator));
			}
			if (!eventLogWatcher.Enabled)
			{
				eventLogWatcher.Enabled = true;
			}
		}

		// Waits until a record is buffered. Cancelling the token throws
		// OperationCanceledException. If DisposeAsync completes the channel during the wait and
		// nothing is buffered, ReadAsync throws ChannelClosedException.
		var evt = await channelReader.ReadAsync(cancellationToken).ConfigureAwait(false);

		var item = ToEventViewerItem(evt);

		lock (lockObj)
		{
			currentItem = item;
		}

		return true;
	}

	/// <summary>
	/// The shown message is FormatDescription() called without arguments.
	/// </summary>
	private static EventViewerItem ToEventViewerItem(EventRecord evt)
	{
		var props = evt.Properties.ToList();
		var propVals = props.Select(p => p.Value).ToArray();
		var formattedMessage = evt.FormatDescription();
		evt.FormatDescription(props);
		evt.FormatDescription(propVals);

		string machine = evt.MachineName;
		string logName = evt.LogName;
		string source = evt.ProviderName;
		// Missing parts get defaults: a null task name becomes empty, a missing record id becomes
		// 0, and a missing creation time becomes DateTime.MinValue.
		string taskCategory = evt.TaskDisplayName ?? string.Empty;
		long eventId = evt.Id;
		long recordId = evt.RecordId.GetValueOrDefault();
		var level = ToEventLevel(evt.Level);
		string message = formattedMessage;
		var created = evt.TimeCreated.GetValueOrDefault(DateTime.MinValue);

		return new EventViewerItem(
			machine,
			logName,
			source,
			taskCategory,
			eventId,
			recordId,
			level,
			message,
			created
		);
	}

	/// <summary>
	/// The level byte is cast straight to EventLevel, so its numbers must match EventLevel's
	/// values; a null level becomes None.
	/// </summary>
	private static EventLevel ToEventLevel(byte? nullableValue)
	{
		return nullableValue.HasValue ? (EventLevel)nullableValue.Value : EventLevel.None;
	}

	/// <summary>
	/// Under the lock, the watcher is stopped and disposed before the writer is completed, so no
	/// callback writes into a finished channel. The finally sets isDisposed even if one of these
	/// steps throws, and later Current or MoveNextAsync calls then throw ObjectDisposedException.
	/// </summary>
	public ValueTask DisposeAsync()
	{
		try
		{
			lock (lockObj)
			{
				eventLogWatcher.Enabled = false;
				eventLogWatcher.Dispose();
				channelWriter.Complete();
			}
			return new ValueTask();
		}
		finally
		{
			isDisposed = true;
		}
	}
}
