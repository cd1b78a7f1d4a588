// Stand-in for Sfcd.Utility's StringExtensions (the Sfcd.Utility library is not served by any registry):
// only the members this project's files call.
using System.Diagnostics.CodeAnalysis;

namespace Sfcd.Utility
{
	public static class StringExtensions
	{
		/// <summary>True when the string is neither null, empty nor only white space.</summary>
		public static Boolean IsSet( [NotNullWhen( true )] this String? value ) => !String.IsNullOrWhiteSpace( value );

		/// <summary>Ordinal, case-insensitive equality; two nulls are equal.</summary>
		public static Boolean EqualsIns( this String? value, String? other ) => String.Equals( value, other, StringComparison.OrdinalIgnoreCase );

		public static Boolean ContainsOrd( this String value, Char c ) => value.IndexOf( c ) >= 0;

		public static Boolean EndsWithOrd( this String value, Char c ) => value.Length > 0 && value[value.Length - 1] == c;

		public static Boolean StartsWith( this String value, Char c ) => value.Length > 0 && value[0] == c;

		public static Boolean EndsWith( this String value, Char c ) => value.EndsWithOrd( c );

		/// <summary>The first <paramref name="length"/> characters (all of a shorter string).</summary>
		/// <summary>Cuts the string to at most <paramref name="maxLength"/> characters, the last of them being <paramref name="ellipsis"/> when it is cut.</summary>
		public static String Ellipsis2( this String value, Int32 maxLength, String ellipsis )
		{
			if( value.Length <= maxLength ) return value;
			return value.Substring( 0, Math.Max( 0, maxLength - ellipsis.Length ) ) + ellipsis;
		}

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

		/// <summary>True, with the exception to throw, when the value is null, empty or only white space.</summary>
		public static Boolean IsInvalid( this String? value, String paramName, out ArgumentException? exception ) => ArgEx.IsInvalid( value, paramName, out exception );

		/// <summary>True when <paramref name="word"/> stands in the text as a whole word, compared without regard to case.</summary>
		public static Boolean ContainsWordIns( this String value, String word ) => System.Text.RegularExpressions.Regex.IsMatch( value, @"\b" + System.Text.RegularExpressions.Regex.Escape( word ) + @"\b", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.CultureInvariant );

		/// <summary>string.Format with the current culture.</summary>
		public static String FormatCurrent( this String format, params Object?[] args ) => String.Format( System.Globalization.CultureInfo.CurrentCulture, format, args );
		public static Boolean EqualsOrd( this String? value, String? other ) => String.Equals( value, other, StringComparison.Ordinal );

		public static Boolean StartsWithOrd( this String value, String prefix ) => value.StartsWith( prefix, StringComparison.Ordinal );

		public static Boolean EndsWithOrd( this String value, String suffix ) => value.EndsWith( suffix, StringComparison.Ordinal );

		public static Int32 IndexOfOrd( this String value, Char c ) => value.IndexOf( c );

		/// <summary>The value without <paramref name="prefix"/> when it starts with it, otherwise the value unchanged.</summary>
		public static String TrimPrefix( this String value, String prefix, StringComparison comparison )
			=> value.StartsWith( prefix, comparison ) ? value.Substring( prefix.Length ) : value;

		/// <summary>The value without the suffix when it ends with it, else the value unchanged.</summary>
		public static String TrimSuffix( this String value, String suffix, StringComparison comparison ) => value.EndsWith( suffix, comparison ) ? value.Substring( 0, value.Length - suffix.Length ) : value;

		/// <summary>The value with its first character in lower case: "CreatedDate" gives "createdDate".</summary>
		public static String ToCamelCase( this String value ) => value.Length == 0 ? value : Char.ToLowerInvariant( value[0] ) + value.Substring( 1 );

		public static Boolean StartsWithOrd( this String value, Char c ) => value.Length > 0 && value[0] == c;

		public static Boolean IsNullOrWhiteSpace( [NotNullWhen( false )] this String? value ) => String.IsNullOrWhiteSpace( value );

		/// <summary>The value when it holds text, else <paramref name="other"/>.</summary>
		public static String? Coalesce( this String? value, String? other ) => String.IsNullOrWhiteSpace( value ) ? other : value;
	}
}
