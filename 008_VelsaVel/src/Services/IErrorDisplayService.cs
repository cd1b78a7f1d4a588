using System.Threading;
using System.Threading.Tasks;

namespace VelsaVel.Services
{
	/// <summary>
	/// Allows a consumer to display an error message to the user.
	/// </summary>
	public interface IErrorDisplayService
	{
		/// <summary>
		/// Asynchronously shows an error message to the user.
		/// </summary>
		/// <param name="details">The exception information to display.</param>
		/// <param name="cancellationToken">An optional <see cref="CancellationToken"/> to observe while waiting for the task to complete.</param>
		/// <returns>The task object representing the asynchronous operation.</returns>
		Task ShowErrorMessageAsync( SavedExceptionDetails details, CancellationToken cancellationToken = default );
	}
}
