/*
 * Checks for an update for the current version and target system, and exposes the time of the last
 * check in UTC.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace VelsaVel.Services.UpdateChecker;

public interface IUpdateCheckerService
{
  DateTime LastCheckForUpdatesUtc { get; }

  Task<DalrevoUpdateResult> CheckForUpdateAsync(
    Version currentVersion, TargetSystem currentTargetSystem, CancellationToken cancellationToken);
}
