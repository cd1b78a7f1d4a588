/*
 * Supplies the SQL that lists a fixed set of transaction types, each with its number of non-voided
 * transactions, and maps each result row to a StatusValuesRow. Like the repair-orders query, the
 * text can be replaced through SqlOverrides under SQLOVERRIDE_FILENAME, and ExportTo writes the
 * built-in text under that name. Its counts use the same void filter and People join as the
 * built-in repair-orders query, so a type's Count equals the rows that query returns for that
 * type.
 */
using System;
using System.Data.Common;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using Advantage.Data.Provider;
using Elevate.ElevateDB.Data;
using Microsoft.Data.SqlClient;
using Sfcd.Utility;
namespace VelsaVel.Data.SqlServer.TcsTirePower
{
    public static class StatusValuesQuery
    {
        internal const string SQLOVERRIDE_FILENAME = "SqlServer.TcsTirePower.StatusValuesQuery.sql";

        /// <summary>
        /// The derived table counts transactions per type. The LEFT JOIN with ISNULL gives 0 for a
        /// listed type that has none, which lets Count be read as a non-null int. A type is kept if
        /// either its ID or its description matches the lists, and results are sorted by type ID.
        /// </summary>
        private const string GetStatusValues_SQL =
@"
SELECT
	TTY_TransTypeID,
	TTY_Desc,
	TTY_Descs,
	TTY_TransTypeDesc,
	ISNULL( Counts.[Count], 0 ) AS [Count]
FROM
	dbo.TransType
	LEFT OUTER JOIN
	(
	    SELECT
		    TRA_TransType,
			COUNT(*) AS [Count]
		FROM
			dbo.Transactions
			INNER JOIN dbo.People ON Transactions.TRA_PeopleID = People.PEO_PeopleID
		WHERE
			TRA_VoidDateTime IS NULL
		GROUP BY
			TRA_TransType
	) AS Counts ON dbo.TransType.TTY_TransTypeID = Counts.TRA_TransType

WHERE
	TTY_TransTypeID IN ( 1, 4, 5, 11 )
	OR
	TTY_Desc IN ( 'Invoice', 'Quote', 'Order', 'Work Order' )

ORDER BY
	TTY_TransTypeID";

        public static string GetStatusValuesSql()
            => SqlOverrides.TryGetSqlFile(SQLOVERRIDE_FILENAME)
               ?? GetStatusValues_SQL;

        /// <summary>
        /// Truncates or creates the file in outputDir and writes the built-in SQL as UTF-8 with no
        /// BOM.
        /// </summary>
        internal static void ExportTo( DirectoryInfo outputDir )
        {
            using ( var wrtr = File2.TruncateOrCreateSequentialWriteFileStream( new FileInfo( Path.Combine( outputDir.FullName, SQLOVERRIDE_FILENAME ) ), FileShare.None, 4096 ) )
            {
                using ( var sw = new StreamWriter( wrtr, Encoding2.Utf8NoBom ) )
                {
                    sw.Write( GetStatusValues_SQL );
                }
            }
        }


        public static StatusValuesRow ReadStatusValuesRowByColumnName( SqlDataReader rdr )
        {
            if ( rdr is null ) throw new ArgumentNullException( nameof(rdr) );

            return new StatusValuesRow
            (
                 ( int )rdr.GetInt32( "TTY_TransTypeID" )
                ,( string )rdr.GetString( "TTY_Desc" )
                ,( string? )rdr.GetNullableString( "TTY_Descs" )
                ,( string? )rdr.GetNullableString( "TTY_TransTypeDesc" )
                ,( int )rdr.GetInt32( "Count" )
            );
        }

        /// <summary>
        /// Reads five consecutive columns starting at offset, so any override must keep this column
        /// order.
        /// </summary>
        public static StatusValuesRow ReadStatusValuesRowByOrdinal( SqlDataReader rdr, int offset = 0 )
        {
            if ( rdr is null ) throw new ArgumentNullException(nameof(rdr));

            return new StatusValuesRow
            (
                 ( int )rdr.GetInt32(offset+0)
                ,( string )rdr.GetString(offset+1)
                ,( string? )rdr.GetNullableString(offset+2)
                ,( string? )rdr.GetNullableString(offset+3)
                ,( int )rdr.GetInt32(offset+4)
            );
        }
    }

    /// <summary>
    /// Holds one row of the status query without change. TtyDesc and Count are non-nullable, which
    /// matches the SQL's INNER source column and its ISNULL.
    /// </summary>
    public class StatusValuesRow
    {
        public int TtyTranstypeid { get; }

        public string TtyDesc { get; }

        public string? TtyDescs { get; }

        public string? TtyTranstypedesc { get; }

        public int Count { get; }


        public StatusValuesRow
        (
             int ttyTranstypeid
            ,string ttyDesc
            ,string? ttyDescs
            ,string? ttyTranstypedesc
            ,int count
        )
        {
            TtyTranstypeid = ttyTranstypeid;
            TtyDesc = ttyDesc;
            TtyDescs = ttyDescs;
            TtyTranstypedesc = ttyTranstypedesc;
            Count = count;
        }
    }
}
