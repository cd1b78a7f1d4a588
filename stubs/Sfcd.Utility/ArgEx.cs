// Stand-in for Sfcd.Utility's ArgEx (the Sfcd.Utility library is not served by any registry):
// only the members this project's files call.
using System.Diagnostics.CodeAnalysis;

namespace Sfcd.Utility
{
	public static class ArgEx
	{
		/// <summary>
		/// True, with the exception to throw, when a required string argument is null (ArgumentNullException) or empty or
		/// white space (ArgumentException).
		/// </summary>
		public static Boolean IsInvalid( [NotNullWhen( false )] String? value, String paramName, [NotNullWhen( true )] out ArgumentException? exception )
		{
			exception = value is null ? new ArgumentNullException( paramName )
				: String.IsNullOrWhiteSpace( value ) ? new ArgumentException( "Value cannot be empty or white space.", paramName )
				: null;
			return exception != null;
		}
	}
}
