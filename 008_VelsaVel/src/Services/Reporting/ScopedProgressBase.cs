using System;
using System.Diagnostics;

namespace VelsaVel.Services.Reporting;

/// <summary>
/// State shared by the scoped progress reporters: the scope's name and status, and the time since the
/// scope began and since its last message. A subclass writes each message where its reporter writes.
/// </summary>
public abstract class ScopedProgressBase : IScopedProgress<string>
{
    private readonly Stopwatch stopwatch = Stopwatch.StartNew();
    private TimeSpan lastMessageAt;

    protected ScopedProgressBase(string name)
    {
        ScopeName = name ?? throw new ArgumentNullException(nameof(name));
    }

    public string ScopeName { get; }

    public ProgressStatus Status { get; private set; } = ProgressStatus.Running;

    public bool DidComplete => Status != ProgressStatus.Running;

    public void Report(string value) => Write(ProgressStatus.Running, value, null);

    public void SucessfullyCompleted() => End(ProgressStatus.SucessfullyCompleted, "#Completed", null);
    public void SucessfullyCompleted(string message) => End(ProgressStatus.SucessfullyCompleted, message, null);

    public void Cancelled() => End(ProgressStatus.Cancelled, "#Cancelled", null);
    public void Cancelled(string message) => End(ProgressStatus.Cancelled, message, null);
    public void Cancelled(OperationCanceledException ex, string? message = null) => End(ProgressStatus.Cancelled, message ?? "#Cancelled", ex);

    public void Failed(string message) => End(ProgressStatus.Failed, message, null);
    public void Failed(Exception ex, string message) => End(ProgressStatus.Failed, message, ex);

    public virtual void Dispose()
    {
        if (!DidComplete) Write(ProgressStatus.Running, "#Exited", null);
    }

    /// <summary>Time since the last message, and since the scope began.</summary>
    protected (TimeSpan executionTime, TimeSpan totalTime) Lap()
    {
        TimeSpan now = stopwatch.Elapsed;
        TimeSpan executionTime = now - lastMessageAt;
        lastMessageAt = now;
        return (executionTime, now);
    }

    protected abstract void Write(ProgressStatus status, string message, Exception? exception);

    private void End(ProgressStatus status, string message, Exception? exception)
    {
        Status = status;
        Write(status, message, exception);
    }
}
