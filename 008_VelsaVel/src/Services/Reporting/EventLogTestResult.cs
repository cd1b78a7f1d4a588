/*
 * Outcomes of checking an event log source's registration, from a missing log to correct
 * registration.
 */
namespace VelsaVel.Services.Reporting;

public enum EventLogTestResult
{
  SpecifiedLogDoesNotExist,
  SourceDoesNotExistButCouldNotCheckAllLogs,
  SourceDoesNotExist,
  SourceIsRegisteredWithApplicationLog,
  SourceIsRegisteredButNotWithSpecifiedLog,
  SourceIsRegisteredCorrectly,
}
