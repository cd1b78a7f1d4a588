// Stand-in for Meldanor.Utility's Boolean2 (the Meldanor.Utility library is not served by any registry):
// only the members this project's files call.
namespace Meldanor.Utility
{
	public static class Boolean2
	{
		/// <summary>Three-way selection on a nullable bool: the value for null, true or false.</summary>
		public static TResult Match<TResult>( Boolean? value, TResult ifNull, TResult ifTrue, TResult ifFalse ) => value is null ? ifNull : value.Value ? ifTrue : ifFalse;
	}
}
