/*
 * Parses version entries from any text reader into a read-only list, asynchronously and
 * cancellably.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace VelsaVel.Services.UpdateChecker;

public interface IVersionsFileReader
{
  Task<IReadOnlyList<DalrevoVersion>> ReadVersionsAsync(TextReader reader, CancellationToken cancellationToken);
}
