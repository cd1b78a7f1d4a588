/*
 * Supplies the SQL that lists every shop's id and name, sorted by name, plus readers that turn a
 * result row into a ShopsRow. GetShopsSql uses an override file when one is found under
 * SQLOVERRIDE_FILENAME, and ExportTo writes the embedded query under that same name.
 */
using Microsoft.Data.SqlClient;
using Meldanor.Utility;
using System;
using System.Data;
using System.IO;

namespace VelsaVel.Data.SqlServer.MimeRixEnterprise
{	
	public static class ShopsQuery
	{
		internal const string SQLOVERRIDE_FILENAME = "SqlServer.MimeRixEnterprise.ShopsQuery.sql";
		
		private const string GetShops_SQL = @"
SELECT
	s.ShopId,
	s.ShopName
FROM
	dbo.Shops AS s
ORDER BY
	s.ShopName;";
		
		
		public static string GetShopsSql()
		{
			return SqlOverrides.TryGetSqlFile( SQLOVERRIDE_FILENAME ) ?? GetShops_SQL;
		}
		
		internal static void ExportTo( DirectoryInfo outputDir )
		{
			using( FileStream fs = File2.TruncateOrCreateSequentialWriteFileStream( new FileInfo( Path.Combine( outputDir.FullName, SQLOVERRIDE_FILENAME ) ) ) )
			using( StreamWriter wtr = new StreamWriter( fs, Encoding2.Utf8NoBom ) )
			{
				wtr.Write( GetShops_SQL );
			}	
		}
		
		
		public static ShopsRow ReadShopsRowByColumnName( SqlDataReader rdr )
		{
			if( rdr == null ) throw new ArgumentNullException( nameof(rdr) );
			return new ShopsRow(
				rdr.GetInt32                ( "ShopId"   ),
				rdr.GetNullableString       ( "ShopName" )
			);
		}
		
		/// <summary>
		/// Ordinal reader: ShopId is read at offset and ShopName at offset + 1, matching the SELECT
		/// order.
		/// </summary>
		public static ShopsRow ReadShopsRowByOrdinal( SqlDataReader rdr, int offset = 0 )
		{
			if( rdr == null ) throw new ArgumentNullException( nameof(rdr) );
			return new ShopsRow(
				rdr.GetInt32                ( offset + 0 ),
				rdr.GetNullableString       ( offset + 1 )
			);
		}
	}
	
	/// <summary>
	/// Immutable row holding a shop's id and name, both fixed at construction.
	/// </summary>
	public class ShopsRow {
		public ShopsRow(
			int shopId,
			string shopName
		)
		{
			this.ShopId   = shopId;
			this.ShopName = shopName;
		}
				/// <summary>Non-null.</summary>
		public int ShopId
		{
			get;
		}
				/// <summary>Nullable.</summary>
		public string ShopName
		{
			get;
		}
	}
}
