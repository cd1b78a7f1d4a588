/*
 * Passes each message and ending of one scope on to a list of child scopes, calling the children
 * in the order given. Its own status follows the last ending called on it. Children are disposed
 * only when the owner asked for that.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace VelsaVel.Services.Reporting;

/// <summary>Hands each message and ending of a scope on to the scopes of several reporting services.</summary>
internal sealed class MulticastScopedProgress : IScopedProgress<string>
{
    private readonly IReadOnlyList<IScopedProgress<string>> children;
    private readonly bool disposeChildren;

    public MulticastScopedProgress(string name, IEnumerable<IScopedProgress<string>> children, bool disposeChildren)
    {
        ScopeName = name ?? throw new ArgumentNullException(nameof(name));
        // The children are copied into a list once, so the given sequence is enumerated only once
        // and later changes to it don't reach this scope.
        this.children = (children ?? throw new ArgumentNullException(nameof(children))).ToList();
        this.disposeChildren = disposeChildren;
    }

    public string ScopeName { get; }

    public ProgressStatus Status { get; private set; } = ProgressStatus.Running;

    public bool DidComplete => Status != ProgressStatus.Running;

    public void Report(string value) => ForEach(c => c.Report(value));

    public void SucessfullyCompleted() => End(ProgressStatus.SucessfullyCompleted, c => c.SucessfullyCompleted());
    public void SucessfullyCompleted(string message) => End(ProgressStatus.SucessfullyCompleted, c => c.SucessfullyCompleted(message));
    public void Cancelled() => End(ProgressStatus.Cancelled, c => c.Cancelled());
    public void Cancelled(string message) => End(ProgressStatus.Cancelled, c => c.Cancelled(message));
    public void Cancelled(OperationCanceledException ex, string? message = null) => End(ProgressStatus.Cancelled, c => c.Cancelled(ex, message));
    public void Failed(string message) => End(ProgressStatus.Failed, c => c.Failed(message));
    public void Failed(Exception ex, string message) => End(ProgressStatus.Failed, c => c.Failed(ex, message));

    public void Dispose()
    {
        // Without disposeChildren, whoever created the children keeps them and must dispose them
        // itself.
        if (disposeChildren) ForEach(c => c.Dispose());
    }

    private void End(ProgressStatus status, Action<IScopedProgress<string>> action)
    {
        // The status is set before any child is called. If a child throws, this scope already
        // shows the new status, and the children after it are not called.
        Status = status;
        ForEach(action);
    }

    private void ForEach(Action<IScopedProgress<string>> action)
    {
        foreach (var child in children) action(child);
    }
}
