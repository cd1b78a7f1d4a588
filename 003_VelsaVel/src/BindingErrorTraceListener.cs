/*
 * Captures WPF data-binding trace output into one process-wide text buffer, breaking into an
 * attached debugger on each completed line. XamlBindingTraceFilter passes only warnings and more
 * severe events. SetTrace lazily installs a single shared listener on the data-binding source and
 * sets its level and options. CloseTrace flushes and detaches it, and GetAllBindingTraceMessages
 * reads the buffer. Two separate locks are used: _lock guards the listener instance and _messages
 * guards the buffer.
 */
using System;
using System.Diagnostics;
using System.Text;

namespace VelsaVel;

/// <summary>
/// Presents properly filtered data-binding logs (from XAML) to a .NET <see cref="Debugger"/>.
/// </summary>
public class BindingErrorTraceListener : DefaultTraceListener
{
    #region Constants and Statics

    /// <summary>
    /// Combines the six output options other than None, for callers that want every detail.
    /// </summary>
    public const TraceOptions AllTraceOptions =
        TraceOptions.LogicalOperationStack |
        TraceOptions.DateTime | TraceOptions.Timestamp |
        TraceOptions.ProcessId | TraceOptions.ThreadId |
        TraceOptions.Callstack;

    private static readonly object _lock = new();
    private static readonly StringBuilder _messages = new();

    private static BindingErrorTraceListener? _listener;

    #endregion

    public static void SetTrace()
    {
        // Defaults to error level with no extra output fields.
        SetTrace(SourceLevels.Error, TraceOptions.None);
    }

    public static void SetTrace(SourceLevels level, TraceOptions options)
    {
        BindingErrorTraceListener listener;
        lock (_lock)
        {
            // Only the first call creates and attaches a listener, so repeated calls never add
            // duplicates.
            if (_listener is null)
            {
                _listener = new BindingErrorTraceListener();
                PresentationTraceSources.DataBindingSource.Listeners.Add(_listener);
            }
            listener = _listener;
        }

        // Options and level are set outside the lock, so with concurrent callers the last write
        // wins.
        listener.TraceOutputOptions = options;
        PresentationTraceSources.DataBindingSource.Switch.Level = level;
    }

    public static void CloseTrace()
    {
        lock (_lock)
        {
            BindingErrorTraceListener? listener = _listener;
            if (listener is not null)
            {
                try
                {
                    listener.Flush();
                    listener.Close();
                }
                finally
                {
                    // Runs even if Flush or Close throws, and clearing the field lets a later
                    // SetTrace attach a fresh listener; the buffered messages are kept.
                    PresentationTraceSources.DataBindingSource.Listeners.Remove(listener);
                    _listener = null;
                }
            }
        }
    }

    public static string GetAllBindingTraceMessages()
    {
        lock (_messages)
        {
            return _messages.ToString();
        }
    }

    private BindingErrorTraceListener()
    {
        Filter = new XamlBindingTraceFilter();
    }

    public override void Write(string message)
    {
        lock (_messages)
        {
            _messages.Append(message);
        }
    }

    public override void WriteLine(string? message)
    {
        lock (_messages)
        {
            _messages.AppendLine(message);
        }
        // Only WriteLine breaks, so a message written in pieces pauses once, when it ends.
        if (Debugger.IsAttached)
            Debugger.Break();
    }
}
