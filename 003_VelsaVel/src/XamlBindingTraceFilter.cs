using System.Diagnostics;

namespace VelsaVel;

/// <seealso cref="BindingErrorTraceListener"/>
public class XamlBindingTraceFilter : TraceFilter
{
    /// <summary>
    /// Keeps only Critical, Error and Warning events.
    /// </summary>
    public override bool ShouldTrace(TraceEventCache cache,         //<-- Ignored
                                     string? source,                    //<-- Ignored
                                     TraceEventType eventType,
                                     int id,                            //<-- Ignored
                                     string? formatOrMessage,               //<-- Ignored
                                     object?[]? args,                   //<-- Ignored
                                     object? data1,                     //<-- Ignored
                                     object?[]? data)                   //<-- Ignored
    {
        // TraceEventType values rise as severity falls (Critical=1, Error=2, Warning=4,
        // Information=8), so <= Warning keeps the first three.
        return eventType <= TraceEventType.Warning; // include event if eventType is Warning or lower: (Critical | Error | Warning)
    }
}
