/*
 * Counts AllData ERC records per status across dbo.ERC and dbo.ERCHistory. The SQL comes from an
 * override file when one is found and otherwise from the built-in constant, which ExportTo writes
 * out under the override name. Each result row is read into a StatusValuesRow either by column
 * name or by position from an offset.
 */
using System;
using System.IO;
using Microsoft.Data.SqlClient;
using Meldanor.Utility;

#nullable restore

namespace VelsaVel.Data.SqlServer.AllDataServiceCenter
{
    public class StatusValuesRow
    {
        public StatusValuesRow( String ercStatus, Int32? count )
        {
            ErcStatus = ercStatus;
            Count = count;
        }

        public String  ErcStatus { get; }
        public Int32?   Count { get; }
    }

    public static class StatusValuesQuery
    {
        public static String GetStatusValuesSql()
        {
            String? customSql = SqlOverrides.TryGetSqlFile( SQLOVERRIDE_FILENAME );

            if( customSql != null )
            {
                return customSql;
            }

            return GetStatusValues_SQL;
        }

        /// <summary>
        /// Writes the built-in SQL, not any active override, truncating an existing file and using
        /// UTF-8 without a byte-order mark.
        /// </summary>
        internal static void ExportTo( DirectoryInfo outputDir )
        {
            using( FileStream fs = File2.TruncateOrCreateSequentialWriteFileStream( new FileInfo( Path.Combine( outputDir.FullName , SQLOVERRIDE_FILENAME ) ) ) )
            using( StreamWriter wtr = new StreamWriter( fs, Encoding2.Utf8NoBom ) )
            {
                wtr.Write( GetStatusValues_SQL );
            }
        }

        public static StatusValuesRow ReadStatusValuesRowByColumnName(SqlDataReader rdr)
        {
            if( rdr == null ) { throw new ArgumentNullException(nameof(rdr)); }

            return new StatusValuesRow(
                ercStatus: rdr.GetString("ErcStatus"),
                count: rdr.GetNullableInt32("Count")
            );
        }

        /// <summary>
        /// Expects ErcStatus at offset and Count at offset + 1, the built-in SELECT order.
        /// </summary>
        public static StatusValuesRow ReadStatusValuesRowByOrdinal(SqlDataReader rdr, Int32 offset = 0 )
        {
            if( rdr == null ) { throw new ArgumentNullException(nameof(rdr)); }

            return new StatusValuesRow(
                ercStatus: rdr.GetString(offset + 0),
                count: rdr.GetNullableInt32(offset + 1)
            );
        }

        internal const String SQLOVERRIDE_FILENAME = "SqlServer.AllDataServiceCenter.StatusValuesQuery.sql";

        /// <summary>
        /// All NULL statuses are grouped into one row and labelled 'None' by COALESCE, so a stored
        /// status of 'None' shows as a second row with the same label. UNION ALL keeps every record
        /// from both tables in the counts.
        /// </summary>
        private const String GetStatusValues_SQL = @"
SELECT
	COALESCE( ercstatus, 'None' ) AS ErcStatus,
	COUNT(*) AS [Count]
FROM
	(
		SELECT
			ERCStatus
		FROM
			dbo.ERC

		UNION ALL

		SELECT
			ERCStatus
		FROM
			dbo.ERCHistory

	) AS [allErc]
GROUP BY
	ErcStatus;";
    }
}
