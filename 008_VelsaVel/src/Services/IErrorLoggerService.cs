using System;
using System.Net.Http;

namespace VelsaVel.Services
{
	/// <summary>
	/// Primitive error logging.
	/// </summary>
	public interface IErrorLoggerService
	{
		/// <summary>
		/// Saves the specified exception.
		/// </summary>
		/// <param name="isSerious"><see langword="true"/> if this is a serious exception.</param>
		/// <param name="humanReadableMessage">A valid human-readable description of the exception.</param>
		/// <param name="exception">The exception to save.</param>
		/// <param name="location">An optional, human-readable string indicating the exception's origin, or a <see langword="null"/> or blank string to ignore.</param>
		/// <returns>The details of the exception that was logged.</returns>
		SavedExceptionDetails SaveException( bool isSerious, string humanReadableMessage, Exception exception, string location = null );
	}
}
