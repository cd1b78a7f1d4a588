/*
 * Gets a version list, using the given reader to parse the versions file; the call can be
 * cancelled.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace VelsaVel.Services.UpdateChecker;

public interface IUpdateCheckerClient
{
  Task<IReadOnlyList<DalrevoVersion>> GetVersionsAsync(IVersionsFileReader reader, CancellationToken cancellationToken);
}
