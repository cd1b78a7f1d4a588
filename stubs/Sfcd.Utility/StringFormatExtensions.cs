// Stand-in for Sfcd.Utility's StringFormatExtensions (the Sfcd.Utility library is not served by any registry):
// only the members this project's files call.
using System.Globalization;

namespace Sfcd.Utility
{
	public static class StringFormatExtensions
	{
		/// <summary><see cref="String.Format(IFormatProvider, String, Object[])"/> in the current culture.</summary>
		public static String Fmt( this String format, params Object?[] args ) => String.Format( CultureInfo.CurrentCulture, format, args );

		/// <summary><see cref="String.Format(IFormatProvider, String, Object[])"/> in the invariant culture.</summary>
		public static String FmtInv( this String format, params Object?[] args ) => String.Format( CultureInfo.InvariantCulture, format, args );

		/// <summary>The value formatted in the current culture.</summary>
		public static String Fmt<T>( this T value, String format ) where T : IFormattable => value.ToString( format, CultureInfo.CurrentCulture );

		/// <summary>The value formatted in the invariant culture.</summary>
		public static String FmtInv<T>( this T value, String? format = null ) where T : IFormattable => value.ToString( format, CultureInfo.InvariantCulture );

		/// <summary>A value known only as <see cref="IConvertible"/>, as text in the invariant culture.</summary>
		public static String FmtInv( this IConvertible value ) => value.ToString( CultureInfo.InvariantCulture );

		/// <summary>The value formatted in the invariant culture; an empty string for null.</summary>
		public static String FmtInv<T>( this T? value, String? format = null ) where T : struct, IFormattable => value.HasValue ? value.Value.ToString( format, CultureInfo.InvariantCulture ) : String.Empty;
	}
}
