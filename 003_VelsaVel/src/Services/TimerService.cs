using System.Windows.Threading;

namespace VelsaVel.Services;

/// <summary>
/// <see cref="ITimerService"/> on WPF's <see cref="DispatcherTimer"/>, so ticks run on the thread
/// that added the timer.
/// </summary>
public sealed class TimerService : ITimerService
{
    private readonly List<(DispatcherTimer Timer, Action<int> Tick)> timers = new();

    public int Add(int intervalMilliseconds, Action<int> tick)
    {
        if (tick is null) throw new ArgumentNullException(nameof(tick));

        int timerId = timers.Count;
        var timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(intervalMilliseconds) };
        timer.Tick += (s, e) => tick(timerId);
        timers.Add((timer, tick));
        return timerId;
    }

    public void StartTimer(int timerId) => timers[timerId].Timer.Start();

    public void StopTimer(int timerId) => timers[timerId].Timer.Stop();

    public void SetInterval(int timerId, int intervalMilliseconds, bool doImmediate)
    {
        var (timer, tick) = timers[timerId];
        // Setting Interval on a running DispatcherTimer restarts its count.
        timer.Interval = TimeSpan.FromMilliseconds(intervalMilliseconds);
        if (doImmediate && timer.IsEnabled)
        {
            tick(timerId);
        }
    }
}
