namespace VelsaVel.Services.WindowsEventLog;

/// <summary>
/// Event-log entries as an async stream of items, as they are written.
/// </summary>
public interface IEventLogService2
{
	IAsyncEnumerable<EventViewerItem> OpenEventsStream();
}
