// Stands in for Meldanor.Utility's IDataRecord extensions: typed reads where DBNull gives null.
using System.Data;

namespace Meldanor.Utility
{
    public static class DataRecordExtensions
    {
        public static string? GetNullableString(this IDataRecord record, int i) => record.IsDBNull(i) ? null : record.GetString(i);
        public static short? GetNullableInt16(this IDataRecord record, int i) => record.IsDBNull(i) ? null : record.GetInt16(i);
        public static int? GetNullableInt32(this IDataRecord record, int i) => record.IsDBNull(i) ? null : record.GetInt32(i);
        public static double? GetNullableDouble(this IDataRecord record, int i) => record.IsDBNull(i) ? null : record.GetDouble(i);
        public static decimal? GetNullableDecimal(this IDataRecord record, int i) => record.IsDBNull(i) ? null : record.GetDecimal(i);
        public static DateTime? GetNullableDateTime(this IDataRecord record, int i) => record.IsDBNull(i) ? null : record.GetDateTime(i);
        public static Guid? GetNullableGuid(this IDataRecord record, int i) => record.IsDBNull(i) ? null : record.GetGuid(i);
    }
}
