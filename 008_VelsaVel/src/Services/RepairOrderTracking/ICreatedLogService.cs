/*
 * Adds primary keys as created and answers IsCreated synchronously. TruncateAsync removes the
 * records dated before a given time.
 */
using System;
using System.Threading.Tasks;

namespace VelsaVel.Services.RepairOrderTracking;

public interface ICreatedLogService
{
  Task LoadAsync();
  Task AddAsync(string primaryKey);
  bool IsCreated(string primaryKey);
  /// <returns>Count of deleted rows.</returns>
  Task<int> TruncateAsync(DateTime truncateRecordsBeforeThis);
}
