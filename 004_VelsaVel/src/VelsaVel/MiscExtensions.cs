using System;
using System.Collections.Concurrent;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace VelsaVel {
	/// <summary>
	/// Some extension methods used internally by the library only.
	/// </summary>
	static partial class MiscExtensions {

		/// <summary>
		/// Polyfill for the <c>ReadAsStringAsync</c> overload that accepts a cancellation token.&#32;
		/// The token is not observed; this simply calls the built-in
		/// <see cref="HttpContent.ReadAsStringAsync()"/> method.
		/// </summary>
		public static Task<string> ReadAsStringAsync(
				this HttpContent httpContent
			,	CancellationToken cancellationToken
			)
		{
			// Argument check happens before any read, so a null content fails here and not inside
			// the built-in call.
			if (httpContent == null) throw new ArgumentNullException(nameof(httpContent));

			// The token is not passed on, so cancellation cannot interrupt the body read once it
			// has begun.
			return httpContent.ReadAsStringAsync();
		}
	}
}
