// Stand-in for Sfcd.Utility's StringExtensions (the Sfcd.Utility library is not served by any registry):
// only the members this project's files call.
using System.Diagnostics.CodeAnalysis;

namespace Sfcd.Utility
{
	public static class StringExtensions
	{
		/// <summary>True when the string is neither null nor empty.</summary>
		public static Boolean IsSet( [NotNullWhen( true )] this String? value ) => !String.IsNullOrEmpty( value );

		/// <summary>Ordinal, case-insensitive equality; two nulls are equal.</summary>
		public static Boolean EqualsIns( this String? value, String? other ) => String.Equals( value, other, StringComparison.OrdinalIgnoreCase );

		public static Boolean EndsWithOrd( this String value, Char c ) => value.Length > 0 && value[value.Length - 1] == c;

		public static Boolean StartsWith( this String value, Char c ) => value.Length > 0 && value[0] == c;

		public static Boolean EndsWith( this String value, Char c ) => value.EndsWithOrd( c );
	}
}
