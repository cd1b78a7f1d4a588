// Stand-in for Sfcd.Utility's StringExtensions (the Sfcd.Utility library is not served by any registry):
// only the members this project's files call.
using System.Diagnostics.CodeAnalysis;

namespace Sfcd.Utility
{
	public static class StringExtensions
	{
		/// <summary>True when the string is neither null, empty nor only white space.</summary>
		public static Boolean IsSet( [NotNullWhen( true )] this String? value ) => !String.IsNullOrWhiteSpace( value );

		/// <summary>The string itself when it is set (see <see cref="IsSet"/>), otherwise <paramref name="fallback"/>.</summary>
		public static String Coalesce( this String? value, String fallback ) => value.IsSet() ? value : fallback;

		/// <summary>Ordinal, case-insensitive equality; two nulls are equal.</summary>
		public static Boolean EqualsIns( this String? value, String? other ) => String.Equals( value, other, StringComparison.OrdinalIgnoreCase );

		public static Boolean ContainsOrd( this String value, Char c ) => value.IndexOf( c ) >= 0;

		public static Boolean EndsWithOrd( this String value, Char c ) => value.Length > 0 && value[value.Length - 1] == c;

		public static Boolean StartsWith( this String value, Char c ) => value.Length > 0 && value[0] == c;

		public static Boolean EndsWith( this String value, Char c ) => value.EndsWithOrd( c );

		/// <summary>The first <paramref name="length"/> characters (all of a shorter string).</summary>
		public static String Left( this String value, Int32 length ) => value.Length <= length ? value : value.Substring( 0, Math.Max( 0, length ) );

		/// <summary>The last <paramref name="length"/> characters (all of a shorter string).</summary>
		public static String Right( this String value, Int32 length ) => value.Length <= length ? value : value.Substring( value.Length - Math.Max( 0, length ) );

		/// <summary>
		/// The text after the first <paramref name="start"/> and before the next <paramref name="end"/>; a null start
		/// means from the beginning, a null end (or one not found) means to the end. Null when start is not found.
		/// </summary>
		public static String? GetSubstringBetween( this String value, String? start, String? end, StringComparison comparison )
		{
			Int32 from = 0;
			if( start != null )
			{
				Int32 i = value.IndexOf( start, comparison );
				if( i < 0 ) return null;
				from = i + start.Length;
			}
			Int32 to = end == null ? -1 : value.IndexOf( end, from, comparison );
			return to < 0 ? value.Substring( from ) : value.Substring( from, to - from );
		}
	}
}
