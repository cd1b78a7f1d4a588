namespace VelsaVel.Services;

/// <summary>
/// Repeating timers that tick on the UI thread, each known by the id that <see cref="Add"/> returns.
/// A timer starts stopped.
/// </summary>
public interface ITimerService
{
    /// <returns>The new timer's id.</returns>
    int Add(int intervalMilliseconds, Action<int> tick);

    void StartTimer(int timerId);

    void StopTimer(int timerId);

    /// <summary>With <paramref name="doImmediate"/>, a running timer also ticks at once.</summary>
    void SetInterval(int timerId, int intervalMilliseconds, bool doImmediate);
}
