using System.Data;
using System.Data.SqlClient;

namespace VelsaVel.Data.SqlServer.MimeRixEnterprise
{
	/// <summary>
	/// Prepares SqlCommands for the MIMERIX Enterprise database: shop list, status counts per
	/// shop, and work orders with phones for one shop and status.
	/// </summary>
	internal static class MimeRixEnterpriseSql
	{
		const string _getShopsSql = @"
SELECT
	ShopId,   -- 0 int!
	ShopName  -- 1 nvarchar(max)?
FROM
	dbo.Shops
ORDER BY
	ShopName
";

		/// <summary>
		/// The display label for a null status; GetWorkOrdersAndPhoneNumbers turns it back into a
		/// database null.
		/// </summary>
		internal const string STATUS_NULL = "(None)";

		public static void GetShops( SqlCommand cmd )
		{
			cmd.CommandText = MimeRixEnterpriseSql._getShopsSql;
		}

		public static void GetStatusValues( SqlCommand cmd, int shopId )
		{
			cmd.CommandText = MimeRixEnterpriseSqlServerQueries.GetStatusValuesSql();
			cmd.Parameters.Add( "@shopId", SqlDbType.Int ).Value = shopId;
		}

		public static void GetWorkOrdersAndPhoneNumbers( SqlCommand cmd, int shopId, string status )
		{
			cmd.CommandText = MimeRixEnterpriseSqlServerQueries.GetRepairOrdersSql();

			cmd.Parameters.Add( "@shopId", SqlDbType.Int     ).Value = shopId;

			// Both this label and a null status are sent as DBNull. The queries test Status =
			// @status, and in SQL a comparison with NULL is never true, so under default
			// ANSI_NULLS settings null-status orders return no rows.
			if( status == MimeRixEnterpriseSql.STATUS_NULL || status == null )
				cmd.Parameters.Add( "@status", SqlDbType.VarChar ).Value = System.DBNull.Value;
			else
				cmd.Parameters.Add( "@status", SqlDbType.VarChar ).Value = status;
		}
	}
}
