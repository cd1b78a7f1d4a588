/*
 * Update importance choices: all, only affected, or low.
 */
namespace VelsaVel.Services.UpdateChecker;

public enum DalrevoUpdateImportance
{
  All,
  OnlyAffected,
  Low,
}
