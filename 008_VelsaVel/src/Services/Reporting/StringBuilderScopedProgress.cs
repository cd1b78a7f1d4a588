using System;
using System.Text;

namespace VelsaVel.Services.Reporting;

/// <summary>
/// Gathers a scope's messages and writes them as one entry to the reporting service when the scope
/// is disposed: an error entry if it failed, a warning if it was cancelled.
/// </summary>
internal sealed class StringBuilderScopedProgress : ScopedProgressBase
{
    private readonly IReportingService parent;
    private readonly StringBuilder sb;
    private Exception? exception;

    public StringBuilderScopedProgress(IReportingService parent, StringBuilder sb, string name)
        : base(name)
    {
        this.parent = parent ?? throw new ArgumentNullException(nameof(parent));
        this.sb = sb ?? throw new ArgumentNullException(nameof(sb));
    }

    protected override void Write(ProgressStatus status, string message, Exception? exception)
    {
        var (executionTime, totalTime) = Lap();
        sb.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "[{0,7:N0}ms +{1:N0}ms] ", totalTime.TotalMilliseconds, executionTime.TotalMilliseconds)
          .AppendLine(message);
        this.exception ??= exception;
    }

    public override void Dispose()
    {
        base.Dispose();

        string text = "<" + ScopeName + "> " + Status + "\r\n" + sb;
        switch (Status)
        {
            case ProgressStatus.Failed: parent.LogFatal(text, exception); break;
            case ProgressStatus.Cancelled: parent.LogNonfatal(text, exception); break;
            default: parent.LogEvent(text); break;
        }
    }
}
