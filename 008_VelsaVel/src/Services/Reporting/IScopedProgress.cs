/*
 * A named, disposable progress reporter that ends as completed, cancelled or failed; Status and
 * DidComplete expose how it ended.
 */
using System;

namespace VelsaVel.Services.Reporting;

public interface IScopedProgress<T> : IProgress<T>, IDisposable
{
  string ScopeName { get; }

  bool DidComplete { get; }

  ProgressStatus Status { get; }

  void SucessfullyCompleted();
  void SucessfullyCompleted(string message);

  void Cancelled();
  void Cancelled(string message);
  void Cancelled(OperationCanceledException ex, string? message = null);

  void Failed(string message);
  void Failed(Exception ex, string message);
}
