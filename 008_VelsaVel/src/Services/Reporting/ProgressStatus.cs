/*
 * State of a progress scope: running, or one of three end results.
 */
namespace VelsaVel.Services.Reporting;

public enum ProgressStatus
{
  Running,
  SucessfullyCompleted,
  Cancelled,
  Failed,
}
