// Stand-in for Sfcd.Utility's Int32Extensions (the Sfcd.Utility library is not served by any registry):
// only the members this project's files call.
namespace Sfcd.Utility
{
	public static class Int32Extensions
	{
		/// <summary>The same 32 bits read as unsigned, e.g. an HRESULT: -2147221040 gives 0x800401D0.</summary>
		public static UInt32 ToUInt32( this Int32 value ) => unchecked( (UInt32)value );
	}
}
