// Stand-in for Sfcd.Utility's Boolean extensions (the Sfcd.Utility library is not served by any registry):
// only the members this project's files call.
namespace Sfcd.Utility
{
	public static class BooleanExtensions
	{
		/// <summary>Three-way selection on a nullable bool: the value for null, true or false.</summary>
		public static TResult Match<TResult>( this Boolean? value, TResult ifNull, TResult ifTrue, TResult ifFalse ) => value is null ? ifNull : value.Value ? ifTrue : ifFalse;
	}
}
