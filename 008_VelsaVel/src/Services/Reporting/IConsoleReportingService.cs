/*
 * Internal reporting service that adds event logging with optional execution and total times.
 */
using System;

namespace VelsaVel.Services.Reporting;

internal interface IConsoleReportingService : IReportingService
{
  void LogEvent(string subject, (TimeSpan executionTime, TimeSpan totalTime)? time, string message);
}
