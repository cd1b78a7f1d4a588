// Stand-in for Meldanor.Utility's Boolean2 (the Meldanor.Utility library is not served by any registry):
// only the members this project's files call.
namespace Meldanor.Utility
{
	public static class Boolean2
	{
		/// <summary>Three-way selection on a nullable bool: the value for null, true or false.</summary>
		public static TResult Match<TResult>( Boolean? value, TResult ifNull, TResult ifTrue, TResult ifFalse ) => value is null ? ifNull : value.Value ? ifTrue : ifFalse;

		/// <summary>Parses "true"/"false" (any case), "yes"/"no" and "1"/"0", ignoring surrounding white space.</summary>
		public static Boolean TryParse( String? text, out Boolean value )
		{
			switch( text?.Trim().ToLowerInvariant() )
			{
				case "true": case "yes": case "1": value = true; return true;
				case "false": case "no": case "0": value = false; return true;
				default: value = false; return false;
			}
		}
	}
}
