/*
 * Supplies the SQL that counts work orders per Status for the shop given in @shopId, also counting
 * work orders with no ShopId, and orders the result by Status. As with the other query classes, an
 * override file found under SQLOVERRIDE_FILENAME replaces the embedded SQL, and ExportTo writes
 * the embedded SQL under that name.
 */
using Microsoft.Data.SqlClient;
using Meldanor.Utility;
using System;
using System.IO;

namespace VelsaVel.Data.SqlServer.MimeRixEnterprise
{	
	public static class StatusValuesQuery
	{
		internal const string SQLOVERRIDE_FILENAME = "SqlServer.MimeRixEnterprise.StatusValuesQuery.sql";
		
		private const string GetStatusValues_SQL = @"
SELECT
	[Status],
	COUNT(*) AS [Count]
FROM
	dbo.WorkOrders
WHERE
	WorkOrders.ShopId IS NULL
	OR
	WorkOrders.ShopId = @shopId
GROUP BY
	[Status]
ORDER BY
	[Status]";
		
		
		public static string GetStatusValuesSql()
		{
			return SqlOverrides.TryGetSqlFile( SQLOVERRIDE_FILENAME ) ?? GetStatusValues_SQL;
		}
		
		internal static void ExportTo( DirectoryInfo outputDir )
		{
			using( FileStream fs = File2.TruncateOrCreateSequentialWriteFileStream( new FileInfo( Path.Combine( outputDir.FullName, SQLOVERRIDE_FILENAME ) ) ) )
			using( StreamWriter wtr = new StreamWriter( fs, Encoding2.Utf8NoBom ) )
			{
				wtr.Write( GetStatusValues_SQL );
			}	
		}
		
		
		/// <summary>
		/// Count is read as nullable even though COUNT(*) yields a value on every returned row.
		/// Status may be NULL, since GROUP BY keeps NULL statuses as their own group.
		/// </summary>
		public static StatusValuesRow ReadStatusValuesRowByColumnName( SqlDataReader rdr )
		{
			if( rdr == null ) throw new ArgumentNullException( nameof(rdr) );
			return new StatusValuesRow(
				rdr.GetNullableString       ( "Status" ),
				rdr.GetNullableInt32        ( "Count"  )
			);
		}
		
		public static StatusValuesRow ReadStatusValuesRowByOrdinal( SqlDataReader rdr, int offset = 0 )
		{
			if( rdr == null ) throw new ArgumentNullException( nameof(rdr) );
			return new StatusValuesRow(
				rdr.GetNullableString       ( offset + 0 ),
				rdr.GetNullableInt32        ( offset + 1 )
			);
		}
	}
	
	public class StatusValuesRow {
		public StatusValuesRow(
			string status,
			int? count
		)
		{
			this.Status = status;
			this.Count  = count ;
		}
				/// <summary>Nullable.</summary>
		public string Status
		{
			get;
		}
				/// <summary>Nullable.</summary>
		public int? Count
		{
			get;
		}
	}
}
