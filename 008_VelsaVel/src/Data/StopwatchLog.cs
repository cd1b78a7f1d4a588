using System.Diagnostics;
using System.Text;

namespace VelsaVel.Data;

/// <summary>
/// Times the steps of one operation: each entry is the elapsed time since the log was started and
/// what was reached then. The entries go to the debug output as they are added.
/// </summary>
public sealed class StopwatchLog
{
    private readonly Stopwatch stopwatch = Stopwatch.StartNew();
    private readonly StringBuilder entries = new StringBuilder();

    public StopwatchLog(string message)
    {
        Add(message);
    }

    public void Add(string message)
    {
        string entry = $"{stopwatch.Elapsed.TotalMilliseconds,10:F1} ms: {message}";
        lock (entries) entries.AppendLine(entry);
        Debug.WriteLine(entry);
    }

    public override string ToString()
    {
        lock (entries) return entries.ToString();
    }
}
