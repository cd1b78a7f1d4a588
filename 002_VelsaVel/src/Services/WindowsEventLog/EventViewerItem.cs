/*
 * Holds one event log record for display, plus a DateTimeAgo text that UpdatingRelativeTimeMixin
 * refreshes and PropertyChanged announces. The constructor rejects null strings, prepares a
 * one-line message preview, and gives the creation time and SetDateTimeAgoText to the mixin.
 * Refreshing starts only when EnsureDateTimeAgoRefresh is called and stops through
 * StopDateTimeAgoRefresh or the token.
 */
using System;
using System.ComponentModel;
using System.Threading;
using Sfcd.Utility;
using VelsaVel;

namespace VelsaVel.Services.WindowsEventLog;

public sealed class EventViewerItem : INotifyPropertyChanged, IUpdatingRelativeTime
{
	private readonly UpdatingRelativeTimeMixin dateTimeAgoMixin;
	private TimeSpan dateTimeAgoValue;

	/// <summary>
	/// Every kind of line break becomes a visible ⏎ marker. CRLF is replaced first so it yields one
	/// marker, not two: "a\r\nb\nc" becomes "a⏎b⏎c". The result then goes through Ellipsis2 with a
	/// limit of 300 and a "…" suffix.
	/// </summary>
	private static string GetMessagePreview(string message)
	{
		message = message.Trim().Replace("\r\n", "⏎").Replace('\r', '⏎').Replace('\n', '⏎');
		message = message.Ellipsis2(300, "…");
		return message;
	}

	public event PropertyChangedEventHandler? PropertyChanged;

	public EventViewerItem(string machine, string logName, string source, string taskCategory, long eventId, long recordId, EventLevel level, string formattedMessage, DateTime created)
	{
		Machine = machine ?? throw new ArgumentNullException(nameof(machine));
		LogName = logName ?? throw new ArgumentNullException(nameof(logName));
		Source = source ?? throw new ArgumentNullException(nameof(source));
		TaskCategory = taskCategory ?? throw new ArgumentNullException(nameof(taskCategory));
		EventId = eventId;
		RecordId = recordId;
		Level = level;
		FormattedMessage = formattedMessage ?? throw new ArgumentNullException(nameof(formattedMessage));
		DateTime = created;
		MessagePreview = GetMessagePreview(formattedMessage);
		dateTimeAgoMixin = new(DateTime, SetDateTimeAgoText);
	}

	public string Machine { get; }
	public string LogName { get; }
	public string Source { get; }
	public string TaskCategory { get; }
	public long EventId { get; }
	public long RecordId { get; }
	public EventLevel Level { get; }
	public string FormattedMessage { get; }
	public DateTime DateTime { get; }
	/// <summary>
	/// Stays empty until the mixin's first callback.
	/// </summary>
	public string DateTimeAgo { get; private set; } = string.Empty;
	public string MessagePreview { get; }
	public bool IsError => Level == EventLevel.Error;
	public bool IsWarning => Level == EventLevel.Warning;

	/// <summary>
	/// One cached args instance serves every item, because the changed property is always
	/// DateTimeAgo.
	/// </summary>
	private static readonly PropertyChangedEventArgs _pcArgs = new(nameof(DateTimeAgo));

	/// <summary>
	/// The text is rebuilt and PropertyChanged raised only when the span differs from the last one
	/// reported, on whatever context the mixin's loop is running.
	/// </summary>
	private void SetDateTimeAgoText(TimeSpan relative)
	{
		if (dateTimeAgoValue != relative)
		{
			DateTimeAgo = relative.ToEnglishMicroInvariant(true, Tense.Past);
			dateTimeAgoValue = relative;
			PropertyChanged?.Invoke(this, _pcArgs);
		}
	}

	public void EnsureDateTimeAgoRefresh(CancellationToken refreshStopToken)
	{
		dateTimeAgoMixin.EnsureDateTimeAgoRefresh(refreshStopToken);
	}

	public void StopDateTimeAgoRefresh()
	{
		dateTimeAgoMixin.StopDateTimeAgoRefresh();
	}
}
