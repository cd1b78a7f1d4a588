/*
 * Results of an update check, including version comparisons, parse failures and exceptions.
 */
namespace VelsaVel.Services.UpdateChecker;

public enum DalrevoUpdateStatus
{
  AlreadyLatest,
  CurrentlyHigher,
  UpdateAvailable,
  UpdateAvailableOptional,
  CouldNotParseVersionsFile,
  Exception,
  NoUpdatesParsed,
}
