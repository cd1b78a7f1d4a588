// Stand-in for Sfcd.Utility's StringExtensions (the Sfcd.Utility library is not served by any registry):
// only the members this project's files call.
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Text;

using Meldanor.Utility.CaseExceptions;

namespace Sfcd.Utility
{
	public static class StringExtensions
	{
		/// <summary>True when the string is neither null, empty nor only white space.</summary>
		public static Boolean IsSet( [NotNullWhen( true )] this String? value ) => !String.IsNullOrWhiteSpace( value );

		/// <summary>The string itself when it is set (see <see cref="IsSet"/>), otherwise null.</summary>
		public static String? IsSetOrNull( this String? value ) => value.IsSet() ? value : null;

		/// <summary>Title case in the current culture: see <see cref="ToTitleCase2(String, ITitleCaseExceptions?, CultureInfo?)"/>.</summary>
		public static String ToTitleCase2( this String value ) => value.ToTitleCase2( null, null );

		/// <summary>
		/// Each word lower-cased with its first letter upper-cased, unless <paramref name="exceptions"/> gives the
		/// word's casing; white space and punctuation stay as they are.
		/// </summary>
		public static String ToTitleCase2( this String value, ITitleCaseExceptions? exceptions, CultureInfo? culture )
		{
			culture ??= CultureInfo.CurrentCulture;
			Int32 lastComma = value.LastIndexOf( ',' );
			var result = new StringBuilder( value.Length );
			Boolean afterStop = true;
			Boolean afterLastComma = lastComma < 0;
			Int32 i = 0;
			while( i < value.Length )
			{
				if( !Char.IsLetterOrDigit( value[i] ) )
				{
					if( value[i] == '.' || value[i] == '!' || value[i] == '?' ) afterStop = true;
					if( i == lastComma ) afterLastComma = true;
					result.Append( value[i++] );
					continue;
				}
				Int32 start = i;
				while( i < value.Length && ( Char.IsLetterOrDigit( value[i] ) || value[i] == '\'' ) ) i++;
				String word = value.Substring( start, i - start );
				String? cased = exceptions?.GetTitleCase( word, culture, afterStop, afterLastComma );
				result.Append( cased ?? culture.TextInfo.ToUpper( word.Substring( 0, 1 ) ) + culture.TextInfo.ToLower( word.Substring( 1 ) ) );
				afterStop = false;
				afterLastComma = false;
			}
			return result.ToString();
		}

		/// <summary>
		/// Replaces each <paramref name="open"/>Name<paramref name="close"/> placeholder with <paramref name="getValue"/>(Name); see
		/// <see cref="StringPlaceholderNodesFormatter.FormatPlaceholderNodes(String, Char, Char, Func{String, String?}, Boolean)"/>.
		/// </summary>
		public static String FormatPlaceholders( this String template, Char open, Char close, Boolean leaveUnresolved, Func<String, String?> getValue )
			=> StringPlaceholderNodesFormatter.FormatPlaceholderNodes( template, open, close, getValue, leaveUnresolved );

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

		/// <summary>The words of a search text: split at white space, empty parts dropped.</summary>
		public static IReadOnlyList<String> SplitTerms( this String value ) => value.Split( (Char[]?)null, StringSplitOptions.RemoveEmptyEntries );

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
