/*
 * Supplies the SQL text for two MIMERIX Enterprise queries and turns their rows into typed row
 * objects by column position. Callers set CommandText from GetRepairOrdersSql or
 * GetStatusValuesSql, bind @shopId (and @status for repair orders), execute, and call the matching
 * Read method once per row. The repair-order batch returns two result sets, phones first and work
 * orders second, so the reader must advance to the next result set between
 * ReadRepairOrders_Result_0Row and ReadRepairOrders_Result_1Row. Reordering any SELECT list
 * without changing the reader indexes shifts every later column.
 */
using Sfcd.Utility;
using System.Data.SqlClient;

namespace VelsaVel.Data.SqlServer.MimeRixEnterprise
{
	/// <summary>
	/// Holds the SQL text and the positional readers for the MIMERIX Enterprise queries. Column
	/// order in each SELECT must match the reader index for that row type.
	/// </summary>
	public static class MimeRixEnterpriseSqlServerQueries
	{
		/// <summary>
		/// Both statements use the same shop and status filter, so phones are drawn from the same
		/// customers as the work orders; orders with no ShopId match every shop. DISTINCT keeps a
		/// customer with several matching orders from repeating their phones, and because LEN
		/// ignores trailing spaces, blank and all-space numbers are dropped.
		/// </summary>
		const string _GetRepairOrdersSql = @"
SELECT
	Phones.CustomerId,
	Phones.PhoneDescription,
	Phones.PhoneNumber,
	Phones.IsPrimaryPhone
FROM
	dbo.Phones
	INNER JOIN
	(
		SELECT
			DISTINCT
			WorkOrders.CustomerId
		FROM
			dbo.WorkOrders
		WHERE
			(
				WorkOrders.ShopId IS NULL
				OR
				WorkOrders.ShopId = @shopId
			)
			AND
			WorkOrders.[Status] = @status
	) AS RelevantCustomerIds ON Phones.CustomerId = RelevantCustomerIds.CustomerId
WHERE
	Phones.PhoneNumber IS NOT NULL
	AND
	LEN( Phones.PhoneNumber ) > 0



SELECT
	WorkOrderId,
	WoNumber,
	[Status],


	ArrivedOn,
	CanceledOn,
	CompletedOn,
	CreatedOn,
	InvoicedOn,
	OriginalPrintDate,
	PromisedOn,
	ScheduledOn,


	WorkOrders.CustomerId,
	Customers.CompanyName,
	Customers.FirstName,
	Customers.LastName,
	Customers.PrimaryEmail,


	Vehicles.VehicleId,
	Vehicles.Make,
	Vehicles.Model,
	NULLIF( Vehicles.[Year], 0 ) AS [Year],
	Vehicles.LicenseState,
	Vehicles.LicenseTag,
	Vehicles.Vin,

	WorkOrders.OdometerIn,


	WorkOrders.ContactName,
	WorkOrders.ContactPhone,
	Customers.PhoneDescription,
	Customers.PhoneNumber

FROM
	dbo.WorkOrders
	INNER JOIN dbo.Customers ON WorkOrders.CustomerId = Customers.CustomerId
	INNER JOIN dbo.Vehicles  ON WorkORders.VehicleId  = Vehicles.VehicleId
WHERE
	(
		WorkOrders.ShopId IS NULL
		OR
		WorkOrders.ShopId = @shopId
	)
	AND
	WorkOrders.[Status] = @status
";
		/// <summary>
		/// Returns one row per distinct status with its work-order count, covering the shop plus
		/// orders without a ShopId; a NULL status forms its own group.
		/// </summary>
		const string _GetStatusValuesSql = @"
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
	[Status]
";

		public static string GetRepairOrdersSql()
		{
			return MimeRixEnterpriseSqlServerQueries._GetRepairOrdersSql;
		}

		public static string GetStatusValuesSql()
		{
			return MimeRixEnterpriseSqlServerQueries._GetStatusValuesSql;
		}
		
		public static RepairOrders_Result_0Row ReadRepairOrders_Result_0Row( SqlDataReader rdr )
		{
			return new RepairOrders_Result_0Row( rdr.GetInt32( 0 ), rdr.GetNullableString( 1 ), rdr.GetNullableString( 2 ), rdr.GetBoolean( 3 ) );
		}

		public static RepairOrders_Result_1Row ReadRepairOrders_Result_1Row( SqlDataReader rdr )
		{
			// Index i reads the i-th column of the second SELECT. CreatedOn (6) and OdometerIn
			// (23) use plain getters, which throw on NULL, so those columns must be non-null. Year
			// (19) is NULL whenever the stored year is 0, because of NULLIF.
			return new RepairOrders_Result_1Row( rdr.GetInt32( 0 ), rdr.GetInt32( 1 ), rdr.GetNullableString( 2 ), rdr.GetNullableDateTime( 3 ), rdr.GetNullableDateTime( 4 ), rdr.GetNullableDateTime( 5 ), rdr.GetDateTime( 6 ), rdr.GetNullableDateTime( 7 ), rdr.GetNullableDateTime( 8 ), rdr.GetNullableDateTime( 9 ), rdr.GetNullableDateTime( 10 ), rdr.GetInt32( 11 ), rdr.GetNullableString( 12 ), rdr.GetNullableString( 13 ), rdr.GetNullableString( 14 ), rdr.GetNullableString( 15 ), rdr.GetInt32( 16 ), rdr.GetNullableString( 17 ), rdr.GetNullableString( 18 ), rdr.GetNullableInt32( 19 ), rdr.GetNullableString( 20 ), rdr.GetNullableString( 21 ), rdr.GetNullableString( 22 ), rdr.GetDouble( 23 ), rdr.GetNullableString( 24 ), rdr.GetNullableString( 25 ), rdr.GetNullableString( 26 ), rdr.GetNullableString( 27 ) );
		}
		
		public static StatusValuesRow ReadStatusValuesRow( SqlDataReader rdr )
		{
			// The status can be NULL for its group, so it is read as a nullable string.
			return new StatusValuesRow( rdr.GetNullableString( 0 ), rdr.GetNullableInt32( 1 ) );
		}
	}
}
