namespace VelsaVel.Services.WindowsEventLog;

/// <summary>
/// An event's level: the values are the event log's own level numbers, so a record's Level byte
/// casts to it; None (0) is a record without a level.
/// </summary>
public enum EventLevel
{
	None = 0,
	Critical = 1,
	Error = 2,
	Warning = 3,
	Informational = 4,
	Verbose = 5,
}
