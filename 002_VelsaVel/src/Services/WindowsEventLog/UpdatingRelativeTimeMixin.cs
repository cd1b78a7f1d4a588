/*
 * Runs at most one loop per instance that reports the time elapsed since a fixed epoch to a
 * callback. It reports every 10 seconds while the age is at most a minute and every 30 seconds
 * after that. Start and stop go through a flag guarded by a lock. The loop ends on token
 * cancellation, or when it next checks the flag after a stop.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace VelsaVel.Services.WindowsEventLog;

public sealed class UpdatingRelativeTimeMixin
{
	private readonly DateTime epoch;
	private readonly Action<TimeSpan> updateProperty;
	private Task? refreshTask;
	private bool shouldStop;
	private readonly object lockObj = new();

	public UpdatingRelativeTimeMixin(DateTime epoch, Action<TimeSpan> updateProperty)
	{
		this.epoch = epoch;
		this.updateProperty = updateProperty ?? throw new ArgumentNullException(nameof(updateProperty));
	}

	public void EnsureDateTimeAgoRefresh(CancellationToken refreshStopToken)
	{
		if (refreshStopToken.IsCancellationRequested)
		{
			return;
		}

		lock (lockObj)
		{
			shouldStop = false;
			// Calling this while a loop is running only clears the stop flag, so that loop keeps
			// going and the new token is ignored.
			if (refreshTask is null || refreshTask.IsCompleted)
			{
				refreshTask = RefreshDateTimeAgoLoopAsync(refreshStopToken);
			}
		}
	}

	public void StopDateTimeAgoRefresh()
	{
		lock (lockObj)
		{
			shouldStop = true;
		}
	}

	private async Task RefreshDateTimeAgoLoopAsync(CancellationToken cancellationToken)
	{
		try
		{
			while (!cancellationToken.IsCancellationRequested && !shouldStop)
			{
				// Age is measured against local DateTime.Now, so the epoch must be local time and
				// not in the future. A negative age makes the delay helper throw, which the loop
				// does not catch.
				var relative = DateTime.Now - epoch;

				updateProperty(relative);

				await Task.Delay(GetAppropriateRefreshDelay(relative), cancellationToken).ContinueOnCapturedContext();
			}
		}
		catch (OperationCanceledException)
		{
			// Cancellation ends the refresh loop.
		}
	}

	private static TimeSpan GetAppropriateRefreshDelay(TimeSpan age)
	{
		if (age < TimeSpan.Zero)
		{
			throw new ArgumentOutOfRangeException(nameof(age), age, "Value must be non-negative.");
		}
		// An age of 45 seconds gives a 10-second delay; an age of 2 minutes gives 30 seconds.
		return age.TotalSeconds <= 60 ? TimeSpan.FromSeconds(10) : TimeSpan.FromSeconds(30);
	}
}
