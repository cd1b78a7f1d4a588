/*
 * Logs events, and non-fatal and fatal messages with optional exceptions. Also derives labelled
 * reporters and creates named progress loggers.
 */
using System;

namespace VelsaVel.Services.Reporting;

public interface IReportingService
{
  void LogEvent(string message);

  void LogNonfatal(string message);
  void LogNonfatal(string message, Exception exception);

  void LogFatal(string message);
  void LogFatal(string message, Exception exception);

  IReportingService WithLabel(string label);

  IScopedProgress<string> CreateProgressLogger(string name);
}
