/*
 * Supplies the SQL that lists non-voided transactions of one transaction type, joined with their
 * person, type description and optional vehicle, and maps each result row to a RepairOrdersRow.
 * Callers get the query text from GetRepairOrdersSql, bind @transactionType, run it, and then read
 * each row by column name or by ordinal. The override file name links the two SQL paths: ExportTo
 * writes the built-in text under that name, and the same name is passed to
 * SqlOverrides.TryGetSqlFile. Both readers rely on the column names and order that the SELECT list
 * defines.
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
    public static class RepairOrdersQuery
    {
        /// <summary>
        /// The same name is used for the override lookup and for the exported file, so the two
        /// always match.
        /// </summary>
        internal const string SQLOVERRIDE_FILENAME = "SqlServer.TcsTirePower.RepairOrdersQuery.sql";

        /// <summary>
        /// NULLIF maps invoice and auto IDs of 0 to NULL, so the readers see a missing value
        /// instead of 0. The LEFT JOIN to Auto means every AUT_ column may be NULL. The INNER JOINs
        /// drop any transaction with no matching person or type. Keep the column order in step with
        /// ReadRepairOrdersRowByOrdinal.
        /// </summary>
        private const string GetRepairOrders_SQL =
@"
SELECT

	Transactions.TRA_TransID,
	NULLIF( Transactions.TRA_CustInvoice, 0 ) AS TRA_CustInvoice,
	Transactions.TRA_DateAndTime,
	Transactions.TRA_TransType,
	TransType   .TTY_Desc,
	Transactions.TRA_PeopleID,
	People.PEO_FirstName,
	People.PEO_LastName,
	People.PEO_Email,
	People.PEO_Phone1,
	People.PEO_Phone2,
	NULLIF( Transactions.TRA_AutoID, 0 ) AS  TRA_AutoID,
	[Auto].AUT_AutoID,
	[Auto].AUT_FMKDesc,
	[Auto].AUT_FMDDesc,
	[Auto].AUT_FYRDesc,
	[Auto].AUT_LicenseNum,
	[Auto].AUT_VIN_Number,
	Transactions.TRA_MileageIN
FROM
	dbo.Transactions
	INNER JOIN      dbo.People    ON Transactions.TRA_PeopleID  = People.PEO_PeopleID
	LEFT OUTER JOIN dbo.[Auto]    ON Transactions.TRA_AutoID    = [Auto].AUT_AutoID
	INNER JOIN      dbo.TransType ON Transactions.TRA_TransType = TransType.TTY_TransTypeID
WHERE
	Transactions.TRA_TransType = @transactionType
	AND
	Transactions.TRA_VoidDateTime IS NULL";

        /// <summary>
        /// An override found by SqlOverrides wins over the built-in text, and a null result falls
        /// back to it.
        /// </summary>
        public static string GetRepairOrdersSql()
            => SqlOverrides.TryGetSqlFile(SQLOVERRIDE_FILENAME)
               ?? GetRepairOrders_SQL;

        /// <summary>
        /// Creates the file, or truncates an existing one, in outputDir and writes the built-in SQL
        /// as UTF-8 with no BOM. Any override is ignored here.
        /// </summary>
        internal static void ExportTo( DirectoryInfo outputDir )
        {
            using ( var wrtr = File2.TruncateOrCreateSequentialWriteFileStream( new FileInfo( Path.Combine( outputDir.FullName, SQLOVERRIDE_FILENAME ) ), FileShare.None, 4096 ) )
            {
                using ( var sw = new StreamWriter( wrtr, Encoding2.Utf8NoBom ) )
                {
                    sw.Write( GetRepairOrders_SQL );
                }
            }
        }


        /// <summary>
        /// Finds each field by its alias, so it still works if an override SQL changes the column
        /// order, as long as the names and types stay the same.
        /// </summary>
        public static RepairOrdersRow ReadRepairOrdersRowByColumnName( SqlDataReader rdr )
        {
            if ( rdr is null ) throw new ArgumentNullException( nameof(rdr) );

            return new RepairOrdersRow
            (
                 ( int )rdr.GetInt32( "TRA_TransID" )
                ,( int? )rdr.GetNullableInt32( "TRA_CustInvoice" )
                ,( DateTime )rdr.GetDateTime( "TRA_DateAndTime" ).SpecifyLocalKind()
                ,( int )rdr.GetInt32( "TRA_TransType" )
                ,( string )rdr.GetString( "TTY_Desc" )
                ,( int )rdr.GetInt32( "TRA_PeopleID" )
                ,( string? )rdr.GetNullableString( "PEO_FirstName" )
                ,( string? )rdr.GetNullableString( "PEO_LastName" )
                ,( string? )rdr.GetNullableString( "PEO_Email" )
                ,( string? )rdr.GetNullableString( "PEO_Phone1" )
                ,( string? )rdr.GetNullableString( "PEO_Phone2" )
                ,( int? )rdr.GetNullableInt32( "TRA_AutoID" )
                ,( int? )rdr.GetNullableInt32( "AUT_AutoID" )
                ,( string? )rdr.GetNullableString( "AUT_FMKDesc" )
                ,( string? )rdr.GetNullableString( "AUT_FMDDesc" )
                ,( int? )rdr.GetNullableInt32( "AUT_FYRDesc" )
                ,( string? )rdr.GetNullableString( "AUT_LicenseNum" )
                ,( string? )rdr.GetNullableString( "AUT_VIN_Number" )
                ,( int? )rdr.GetNullableInt32( "TRA_MileageIN" )
            );
        }

        /// <summary>
        /// Reads 19 consecutive columns starting at offset, in SELECT order. For example, offset 3
        /// reads TRA_TransID at ordinal 3 and TRA_MileageIN at ordinal 21. This lets the row sit
        /// after other columns in a wider result.
        /// </summary>
        public static RepairOrdersRow ReadRepairOrdersRowByOrdinal( SqlDataReader rdr, int offset = 0 )
        {
            if ( rdr is null ) throw new ArgumentNullException(nameof(rdr));

            return new RepairOrdersRow
            (
                 ( int )rdr.GetInt32(offset+0)
                ,( int? )rdr.GetNullableInt32(offset+1)
                ,( DateTime )rdr.GetDateTime(offset+2).SpecifyLocalKind()
                ,( int )rdr.GetInt32(offset+3)
                ,( string )rdr.GetString(offset+4)
                ,( int )rdr.GetInt32(offset+5)
                ,( string? )rdr.GetNullableString(offset+6)
                ,( string? )rdr.GetNullableString(offset+7)
                ,( string? )rdr.GetNullableString(offset+8)
                ,( string? )rdr.GetNullableString(offset+9)
                ,( string? )rdr.GetNullableString(offset+10)
                ,( int? )rdr.GetNullableInt32(offset+11)
                ,( int? )rdr.GetNullableInt32(offset+12)
                ,( string? )rdr.GetNullableString(offset+13)
                ,( string? )rdr.GetNullableString(offset+14)
                ,( int? )rdr.GetNullableInt32(offset+15)
                ,( string? )rdr.GetNullableString(offset+16)
                ,( string? )rdr.GetNullableString(offset+17)
                ,( int? )rdr.GetNullableInt32(offset+18)
            );
        }
    }
}
