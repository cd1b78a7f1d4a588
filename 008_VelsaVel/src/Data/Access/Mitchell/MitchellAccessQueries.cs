/*
 * Holds the four SQL statements for the Mitchell Access database and the readers that turn one
 * data reader row into a row object. Each reader pulls columns by ordinal, so its indexes must
 * follow the SELECT list of the matching statement. Three statements end in the same Status
 * filter: non-null, nonzero recno and non-null lineno, plus one ? for the status type. That shared
 * shape lets GetRepairOrdersAsync reuse one parameter for all three.
 */
using Meldanor.Utility;
using System.Data.OleDb;
using VelsaVel.Model;


namespace VelsaVel.Data.Access.Mitchell
{
	/// <summary>
	/// Provides static access to SQL statements and database column values.
	/// </summary>
	public static class MitchellAccessQueries
	{
		public static string GetCustomerPhonesSql() => _GetCustomerPhonesSql;


		public static string GetRepairOrderHoursSql() => _GetRepairOrderHoursSql;


		public static string GetRepairOrdersSql() => _GetRepairOrdersSql;


		public static string GetStatusValuesSql() => _GetStatusValuesSql;


		/// <summary>
		/// Ordinals 0 to 3 follow Cust_Id, Description, Phone_No and Ext. Description comes back
		/// null when no PhoneDesc row matches.
		/// </summary>
		public static CustomerPhonesRow ReadCustomerPhonesRow( OleDbDataReader rdr ) => new CustomerPhonesRow(
			custId: rdr.GetNullableInt32( 0 ),
			description: rdr.GetNullableString( 1 ),
			phoneNo: rdr.GetNullableString( 2 ),
			ext: rdr.GetNullableString( 3 )
		);


		/// <summary>
		/// Ordinal 0 is workid and ordinals 1 to 6 are the six sums, in the order the hours SELECT
		/// lists them.
		/// </summary>
		public static RepairOrderHoursRow ReadRepairOrderHoursRow( OleDbDataReader rdr ) => new RepairOrderHoursRow(
			workid:           rdr.GetNullableInt32( 0 ),
			sumCost:          rdr.GetNullableDouble( 1 ),
			sumPrice:         rdr.GetNullableDouble( 2 ),
			sumSale:          rdr.GetNullableDouble( 3 ),
			sumHoursCharged:  rdr.GetNullableDouble( 4 ),
			sumHoursActual:   rdr.GetNullableDouble( 5 ),
			sumHoursPay:      rdr.GetNullableDouble( 6 )
		);


		/// <summary>
		/// There are 24 ordinals in SELECT order: Status columns at 0 to 10, customer columns at 11
		/// to 15 and vehicle columns at 16 to 23. Adding or moving a column in the repair orders
		/// SQL shifts every later index.
		/// </summary>
		public static RepairOrdersRow ReadRepairOrdersRow( OleDbDataReader rdr ) => new RepairOrdersRow(
			lineno:          rdr.GetNullableInt32( 0 ),
			recno:           rdr.GetNullableInt32( 1 ),
			type:            rdr.GetNullableString( 2 ),
			odomIn:          rdr.GetNullableInt32( 3 ),
			odomOut:         rdr.GetNullableInt32( 4 ),
			sched:           rdr.GetNullableDateTime( 5 ),
			promised:        rdr.GetNullableDateTime( 6 ),
			timein:          rdr.GetNullableDateTime( 7 ),
			timeout:         rdr.GetNullableDateTime( 8 ),
			dateposted:      rdr.GetNullableDateTime( 9 ),
			printedDate:     rdr.GetNullableDateTime( 10 ),
			custId:          rdr.GetNullableInt32( 11 ),
			firstName:       rdr.GetNullableString( 12 ),
			lastName:        rdr.GetNullableString( 13 ),
			company:         rdr.GetNullableString( 14 ),
			emailAddress:    rdr.GetNullableString( 15 ),
			vehicleId:       rdr.GetNullableInt32( 16 ),
			make:            rdr.GetNullableString( 17 ),
			model:           rdr.GetNullableString( 18 ),
			year:            rdr.GetNullableString( 19 ),
			license:         rdr.GetNullableString( 20 ),
			vin:             rdr.GetNullableString( 21 ),
			odometer1:       rdr.GetNullableInt32( 22 ),
			odometer2:       rdr.GetNullableInt32( 23 )
		);


		public static StatusValuesRow ReadStatusValuesRow( OleDbDataReader rdr ) => new StatusValuesRow(
			type:               rdr.GetNullableString( 0 ),
			count:              rdr.GetNullableInt32( 1 )
		);


		/// <summary>
		/// Access needs each extra join nested in parentheses. The Status join keeps only customers
		/// with a repair order of the requested type, and the outer join keeps phones whose
		/// description pointer matches nothing.
		/// </summary>
		private const string _GetCustomerPhonesSql = @"
SELECT

	PhoneNum.Cust_Id,


	PhoneDesc.[Description],
	PhoneNum.Phone_No,
	PhoneNum.Ext

FROM
	(
		(
			Customers
			INNER JOIN [Status] ON Customers.cust_ID = [Status].cust_ID
		)
		INNER JOIN PhoneNum  ON PhoneNum.Cust_Id = Customers.cust_Id
	)
	LEFT OUTER JOIN PhoneDesc ON PhoneDesc.[Counter] = PhoneNum.PhoneDescPointer
WHERE
	[Status].recno IS NOT NULL
	AND
	[Status].recno <> 0
	AND
	[Status].[type] = ?
	AND
	[Status].[lineno] IS NOT NULL
";


		/// <summary>
		/// Sums OrderList lines per workid for repair orders of the requested type. A repair order
		/// with no OrderList lines gets no row here.
		/// </summary>
		private const string _GetRepairOrderHoursSql = @"
SELECT
	workid,
	SUM( cost          ) AS SumCost,
	SUM( price         ) AS SumPrice,
	SUM( sale          ) AS SumSale,
	SUM( hours_charged ) AS SumHoursCharged,
	SUM( hours_actual  ) AS SumHoursActual,
	SUM( hours_pay     ) AS SumHoursPay
FROM
	OrderList
	INNER JOIN [Status] ON OrderList.workid = [Status].[lineno]
WHERE
	[Status].recno IS NOT NULL
	AND
	[Status].recno <> 0
	AND
	[Status].[type] = ?
	AND
	[Status].[lineno] IS NOT NULL
GROUP BY
	workid
";


		/// <summary>
		/// The inner joins drop any repair order whose customer is missing or whose vehicle does
		/// not match on both customer ID and vehicle ID.
		/// </summary>
		private const string _GetRepairOrdersSql = @"
SELECT
	[Status].[lineno],
	[Status].recno,
	[Status].[type],

	[Status].odom_in,
	[Status].odom_out,


	[Status].sched,
	[Status].promised,
	[Status].timein,
	[Status].[timeout],
	[Status].dateposted,
	[Status].PrintedDate,

	Customers.Cust_ID,
	Customers.FirstName,
	Customers.LastName,
	Customers.Company,
	Customers.EmailAddress,

	Vehicle.Vehicle_ID,
	Vehicle.Make,
	Vehicle.Model,
	Vehicle.[Year],
	Vehicle.License,
	Vehicle.Vin,
	Vehicle.Odometer1,
	Vehicle.Odometer2

FROM
	(
		Customers
		INNER JOIN [Status] ON Customers.cust_ID = [Status].cust_ID
	)
	INNER JOIN Vehicle ON ( [Status].cust_ID = Vehicle.Cust_ID ) AND ( [Status].vehicle_ID = Vehicle.Vehicle_ID )
WHERE
	[Status].recno IS NOT NULL
	AND
	[Status].recno <> 0
	AND
	[Status].[type] = ?
	AND
	[Status].[lineno] IS NOT NULL
";


		/// <summary>
		/// Takes no parameter and counts every Status row with a non-null, nonzero recno, per type
		/// and sorted by type.
		/// </summary>
		private const string _GetStatusValuesSql = @"
SELECT
	[Type],
	COUNT(*) AS [Count]
FROM
	[Status]
WHERE
	[Status].recno IS NOT NULL
	AND
	[Status].recno <> 0
GROUP BY
	[Type]
ORDER BY
	[Type]
";
	}
}
