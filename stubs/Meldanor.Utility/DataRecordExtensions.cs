// Stands in for Meldanor.Utility's IDataRecord extensions: typed reads where DBNull gives null.
using System.Data;

namespace Meldanor.Utility
{
    public static class DataRecordExtensions
    {
        public static string? GetNullableString(this IDataRecord record, int ordinal) => record.IsDBNull(ordinal) ? null : record.GetString(ordinal);
        public static short? GetNullableInt16(this IDataRecord record, int i) => record.IsDBNull(i) ? null : record.GetInt16(i);
        public static int? GetNullableInt32(this IDataRecord record, int ordinal) => record.IsDBNull(ordinal) ? null : record.GetInt32(ordinal);
        public static double? GetNullableDouble(this IDataRecord record, int i) => record.IsDBNull(i) ? null : record.GetDouble(i);
        public static decimal? GetNullableDecimal(this IDataRecord record, int i) => record.IsDBNull(i) ? null : record.GetDecimal(i);
        public static DateTime? GetNullableDateTime(this IDataRecord record, int i) => record.IsDBNull(i) ? null : record.GetDateTime(i);
        public static Guid? GetNullableGuid(this IDataRecord record, int i) => record.IsDBNull(i) ? null : record.GetGuid(i);
        public static bool? GetNullableBoolean(this IDataRecord record, int i) => record.IsDBNull(i) ? null : record.GetBoolean(i);
        public static long? GetNullableInt64(this IDataRecord record, int i) => record.IsDBNull(i) ? null : record.GetInt64(i);

        // DBNull gives the default value instead of null.
        public static string GetNullableString(this IDataRecord record, int ordinal, string defaultValue) => record.IsDBNull(ordinal) ? defaultValue : record.GetString(ordinal);
        public static int GetNullableInt32(this IDataRecord record, int ordinal, int defaultValue) => record.IsDBNull(ordinal) ? defaultValue : record.GetInt32(ordinal);

        // The same reads by column name.
        public static string GetString(this IDataRecord record, string name) => record.GetString(record.GetOrdinal(name));
        public static int GetInt32(this IDataRecord record, string name) => record.GetInt32(record.GetOrdinal(name));
        public static long GetInt64(this IDataRecord record, string name) => record.GetInt64(record.GetOrdinal(name));
        public static bool GetBoolean(this IDataRecord record, string name) => record.GetBoolean(record.GetOrdinal(name));
        public static double GetDouble(this IDataRecord record, string name) => record.GetDouble(record.GetOrdinal(name));
        public static DateTime GetDateTime(this IDataRecord record, string name) => record.GetDateTime(record.GetOrdinal(name));
        public static Guid GetGuid(this IDataRecord record, string name) => record.GetGuid(record.GetOrdinal(name));
        public static byte[] GetBytes(this IDataRecord record, string name) => (byte[])record.GetValue(record.GetOrdinal(name));
        public static string? GetNullableString(this IDataRecord record, string name) => record.GetNullableString(record.GetOrdinal(name));
        public static int? GetNullableInt32(this IDataRecord record, string name) => record.GetNullableInt32(record.GetOrdinal(name));
        public static long? GetNullableInt64(this IDataRecord record, string name) => record.GetNullableInt64(record.GetOrdinal(name));
        public static bool? GetNullableBoolean(this IDataRecord record, string name) => record.GetNullableBoolean(record.GetOrdinal(name));
        public static double? GetNullableDouble(this IDataRecord record, string name) => record.GetNullableDouble(record.GetOrdinal(name));
        public static decimal? GetNullableDecimal(this IDataRecord record, string name) => record.GetNullableDecimal(record.GetOrdinal(name));
        public static DateTime? GetNullableDateTime(this IDataRecord record, string name) => record.GetNullableDateTime(record.GetOrdinal(name));
        public static Guid? GetNullableGuid(this IDataRecord record, string name) => record.GetNullableGuid(record.GetOrdinal(name));
        /// <summary>The date part of the named date/time column.</summary>
        public static DateTime GetDate(this IDataRecord record, string name) => record.GetDateTime(record.GetOrdinal(name)).Date;
    }
}
