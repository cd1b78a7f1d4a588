// Stand-in for Meldanor.Utility's EnumParser (the Meldanor.Utility library is not served by any registry):
// only the members this project's files call.
namespace Meldanor.Utility
{
	public static class EnumParser
	{
		/// <summary>
		/// Parses a member name (or number) of <typeparamref name="TEnum"/>; with <paramref name="requireDefined"/>
		/// a value that names no member (e.g. an undefined number) fails.
		/// </summary>
		public static Boolean TryParse<TEnum>( String? text, Boolean ignoreCase, Boolean requireDefined, out TEnum value )
			where TEnum : struct, Enum
		{
			if( text != null && Enum.TryParse( text.Trim(), ignoreCase, out value ) && ( !requireDefined || Enum.IsDefined( typeof( TEnum ), value ) ) )
			{
				return true;
			}
			value = default;
			return false;
		}

		/// <summary>Parses a member name of <typeparamref name="TEnum"/>, matching case exactly; an undefined number fails.</summary>
		public static Boolean TryParse<TEnum>( String? text, out TEnum value )
			where TEnum : struct, Enum
			=> TryParse( text, ignoreCase: false, requireDefined: true, out value );
	}
}
