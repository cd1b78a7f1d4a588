// Stands in for Sfcd.Utility's IDataRecord extensions: typed reads where DBNull gives null.
using System.Data;

namespace Sfcd.Utility
{
    public static class DataRecordExtensions
    {
        public static bool? GetNullableBoolean(this IDataRecord record, int i) => record.IsDBNull(i) ? null : record.GetBoolean(i);
        public static byte? GetNullableByte(this IDataRecord record, int i) => record.IsDBNull(i) ? null : record.GetByte(i);
        public static short? GetNullableInt16(this IDataRecord record, int i) => record.IsDBNull(i) ? null : record.GetInt16(i);
        public static int? GetNullableInt32(this IDataRecord record, int i) => record.IsDBNull(i) ? null : record.GetInt32(i);
        public static long? GetNullableInt64(this IDataRecord record, int i) => record.IsDBNull(i) ? null : record.GetInt64(i);
        public static DateTime? GetNullableDateTime(this IDataRecord record, int i) => record.IsDBNull(i) ? null : record.GetDateTime(i);

        // The same reads by column name.
        public static string? GetNullableString(this IDataRecord record, string name) => record.IsDBNull(record.GetOrdinal(name)) ? null : record.GetString(record.GetOrdinal(name));
        public static DateTime? GetNullableDateTime(this IDataRecord record, string name) => record.GetNullableDateTime(record.GetOrdinal(name));
        public static string GetString(this IDataRecord record, string name) => record.GetString(record.GetOrdinal(name));
        public static int GetInt32(this IDataRecord record, string name) => record.GetInt32(record.GetOrdinal(name));
        public static Guid? GetNullableGuid(this IDataRecord record, int i) => record.IsDBNull(i) ? null : record.GetGuid(i);
        public static string GetNullableString(this IDataRecord record, int i, string defaultValue) => record.IsDBNull(i) ? defaultValue : record.GetString(i);
        public static long GetInt64(this IDataRecord record, string name) => record.GetInt64(record.GetOrdinal(name));
        public static DateTime GetDateTime(this IDataRecord record, string name) => record.GetDateTime(record.GetOrdinal(name));
        public static Guid GetGuid(this IDataRecord record, string name) => record.GetGuid(record.GetOrdinal(name));
        public static int? GetNullableInt32(this IDataRecord record, string name) => record.GetNullableInt32(record.GetOrdinal(name));
        public static long? GetNullableInt64(this IDataRecord record, string name) => record.GetNullableInt64(record.GetOrdinal(name));
        public static bool? GetNullableBoolean(this IDataRecord record, string name) => record.GetNullableBoolean(record.GetOrdinal(name));
        public static Guid? GetNullableGuid(this IDataRecord record, string name) => record.GetNullableGuid(record.GetOrdinal(name));
    }
}
