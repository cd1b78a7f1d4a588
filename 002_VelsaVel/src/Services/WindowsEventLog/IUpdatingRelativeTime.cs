using System.Threading;

namespace VelsaVel.Services.WindowsEventLog;

/// <summary>
/// An item whose relative-time text refreshes itself while it is shown; ObservableCollection2
/// starts and stops the refresh as items enter and leave it.
/// </summary>
public interface IUpdatingRelativeTime
{
	void EnsureDateTimeAgoRefresh(CancellationToken refreshStopToken);

	void StopDateTimeAgoRefresh();
}
