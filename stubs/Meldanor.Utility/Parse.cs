// Stand-in for Meldanor.Utility's Parse (the Meldanor.Utility library is not served by any registry):
// only the members this project's files call.
using System.Globalization;

namespace Meldanor.Utility
{
	public static class Parse
	{
		/// <summary>The integer in the text (invariant culture), or null when the text is null or not an integer.</summary>
		public static Int32? NullableInt32Inv( String? text )
			=> Int32.TryParse( text, NumberStyles.Integer, CultureInfo.InvariantCulture, out Int32 value ) ? value : null;
	}
}
