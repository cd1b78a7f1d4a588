// Stand-in for Meldanor.Utility's string extensions (the Meldanor.Utility library is not served by any registry):
// only the members this project's files call.
using System.Globalization;

namespace Meldanor.Utility
{
	public static class StringExtensions
	{
		/// <summary><see cref="String.Format(IFormatProvider, String, Object[])"/> in the current culture.</summary>
		public static String Fmt( this String format, params Object?[] args ) => String.Format( CultureInfo.CurrentCulture, format, args );

		/// <summary>Ordinal, case-insensitive equality; two nulls are equal.</summary>
		public static Boolean EqualsIns( this String? value, String? other ) => String.Equals( value, other, StringComparison.OrdinalIgnoreCase );
	}
}
