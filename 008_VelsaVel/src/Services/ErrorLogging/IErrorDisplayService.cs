/*
 * Displays saved exception details asynchronously, with optional cancellation.
 */
using System.Threading;
using System.Threading.Tasks;

namespace VelsaVel.Services.ErrorLogging;

public interface IErrorDisplayService
{
  Task ShowErrorMessageAsync(SavedExceptionDetails details, CancellationToken cancellationToken = default);
}
