/*
 * Supplies fixed SQL for repair order transactions and transaction type counts, and maps reader
 * rows onto row objects by ordinal. The caller runs GetRepairOrdersSql with @transactionType bound
 * and passes each row to ReadRepairOrdersRow. The caller runs GetStatusValuesSql and passes each
 * row to ReadStatusValuesRow.
 */
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.CodeAnalysis;
using System.Text;

using System.Data.SqlClient;

using Sfcd.Utility;

using VelsaVel.Model;


namespace VelsaVel.Data.SqlServer.TcsTirePower {
	public static class TcsTirePowerSqlServerQueries {
		/// <summary>
		/// NULLIF turns a zero invoice number and a zero auto id into NULL, which matches the
		/// nullable reads at ordinals 1 and 11. The inner joins drop transactions that have no
		/// matching person or transaction type. The left join keeps transactions with no vehicle.
		/// Voided transactions are left out.
		/// </summary>
		private const string _GetRepairOrdersSql =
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
	Transactions.TRA_VoidDateTime IS NULL
";
		/// <summary>
		/// Lists transaction types whose id is 1, 4, 5 or 11, or whose description is one of the
		/// four names. Each comes with its count of non-voided transactions that have a person, and
		/// ISNULL turns a missing count into 0.
		/// </summary>
		private const string _GetStatusValuesSql =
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
	TTY_TransTypeID
";

		public static string GetRepairOrdersSql() {
			return _GetRepairOrdersSql;
		}
		public static string GetStatusValuesSql() {
			return _GetStatusValuesSql;
		}

		/// <summary>
		/// Ordinals 0 to 18 follow the SELECT list. Columns 0, 2, 3, 4 and 5 use non-nullable
		/// getters, so they must have values on every row.
		/// </summary>
		public static RepairOrdersRow ReadRepairOrdersRow( SqlDataReader rdr ) {
			var retr = new RepairOrdersRow(
				 rdr.GetInt32( 0 ),
				 rdr.GetNullableInt32(  1 ),
				 rdr.GetDateTime( 2 ),
				 rdr.GetInt32( 3 ),
				 rdr.GetString( 4 ),
				 rdr.GetInt32( 5 ),
				 rdr.GetNullableString(  6 ),
				 rdr.GetNullableString(  7 ),
				 rdr.GetNullableString(  8 ),
				 rdr.GetNullableString(  9 ),
				 rdr.GetNullableString( 10 ),
				 rdr.GetNullableInt32(  11 ),
				 rdr.GetNullableInt32(  12 ),
				 rdr.GetNullableString( 13 ),
				 rdr.GetNullableString( 14 ),
				 rdr.GetNullableInt32(  15 ),
				 rdr.GetNullableString( 16 ),
				 rdr.GetNullableString( 17 ),
				 rdr.GetNullableInt32(  18 )
			);
			return retr;
		}
		/// <summary>
		/// Reads the count at ordinal 4 with GetInt32, which relies on the ISNULL in the status
		/// query.
		/// </summary>
		public static StatusValuesRow ReadStatusValuesRow( SqlDataReader rdr ) {
			var retr = new StatusValuesRow(
				 rdr.GetInt32( 0 ),
				 rdr.GetString( 1 ),
				 rdr.GetNullableString(  2 ),
				 rdr.GetNullableString(  3 ),
				 rdr.GetInt32( 4 )
			);
			return retr;
		}
	}
}
