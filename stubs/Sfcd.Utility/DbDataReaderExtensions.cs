// Stand-in for Sfcd.Utility's DbDataReader extensions (the Sfcd.Utility library is not served by any registry):
// only the members this project's files call.
using System.Data.Common;

namespace Sfcd.Utility
{
	public static class DbDataReaderExtensions
	{
		public static String? GetNullableString( this DbDataReader reader, Int32 ordinal ) => reader.IsDBNull( ordinal ) ? null : reader.GetString( ordinal );

		public static Byte[]? GetNullableBytes( this DbDataReader reader, Int32 ordinal ) => reader.IsDBNull( ordinal ) ? null : (Byte[])reader.GetValue( ordinal );
	}
}
