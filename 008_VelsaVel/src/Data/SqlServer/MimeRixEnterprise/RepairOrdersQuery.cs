/*
 * Supplies the SQL and row readers for fetching repair orders. One batch returns two result sets:
 * first, the non-empty phone numbers of every customer who has a work order in the given status;
 * second, those work orders joined to their customer and vehicle. GetRepairOrdersSql prefers an
 * override file over the embedded batch. ExportTo writes the embedded batch under the same file
 * name that the override lookup asks for. After running the batch, a caller reads result set 0
 * with the _0_ readers, advances the reader, then reads result set 1 with the _1_ readers.
 */
using Microsoft.Data.SqlClient;
using Meldanor.Utility;
using System;
using System.Data;
using System.IO;

namespace VelsaVel.Data.SqlServer.MimeRixEnterprise
{	
	public static class RepairOrdersQuery
	{
		/// <summary>
		/// File name shared by the override lookup and by ExportTo, so an exported file sits under
		/// the name GetRepairOrdersSql looks for.
		/// </summary>
		internal const string SQLOVERRIDE_FILENAME = "SqlServer.MimeRixEnterprise.RepairOrdersQuery.sql";
		
		private const string GetRepairOrders_SQL = @"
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
	WorkOrders.[Status] = @status";
		
		
		public static string GetRepairOrdersSql()
		{
			// Returns the override file's text when TryGetSqlFile gives a non-null result,
			// otherwise the embedded batch.
			return SqlOverrides.TryGetSqlFile( SQLOVERRIDE_FILENAME ) ?? GetRepairOrders_SQL;
		}
		
		/// <summary>
		/// Writes the embedded SQL, never an override, into outputDir under SQLOVERRIDE_FILENAME as
		/// UTF-8 without a byte-order mark.
		/// </summary>
		internal static void ExportTo( DirectoryInfo outputDir )
		{
			using( FileStream fs = File2.TruncateOrCreateSequentialWriteFileStream( new FileInfo( Path.Combine( outputDir.FullName, SQLOVERRIDE_FILENAME ) ) ) )
			using( StreamWriter wtr = new StreamWriter( fs, Encoding2.Utf8NoBom ) )
			{
				wtr.Write( GetRepairOrders_SQL );
			}	
		}
		
		
		/// <summary>
		/// Looks each column up by name, so only the column names of the first SELECT matter here,
		/// not their order.
		/// </summary>
		public static RepairOrders_0_Row ReadRepairOrders_0_RowByColumnName( SqlDataReader rdr )
		{
			if( rdr == null ) throw new ArgumentNullException( nameof(rdr) );
			return new RepairOrders_0_Row(
				rdr.GetInt32                ( "CustomerId"      ),
				rdr.GetNullableString       ( "PhoneDescription"),
				rdr.GetNullableString       ( "PhoneNumber"     ),
				rdr.GetBoolean              ( "IsPrimaryPhone"  )
			);
		}
		
		/// <summary>
		/// Reads by position, so it depends on the column order of the first SELECT; offset shifts
		/// every ordinal, e.g. with offset 2 CustomerId is read from ordinal 2 and IsPrimaryPhone
		/// from ordinal 5.
		/// </summary>
		public static RepairOrders_0_Row ReadRepairOrders_0_RowByOrdinal( SqlDataReader rdr, int offset = 0 )
		{
			if( rdr == null ) throw new ArgumentNullException( nameof(rdr) );
			// SqlDataReader.GetInt32 and GetBoolean throw on a NULL value, so CustomerId and
			// IsPrimaryPhone must be non-NULL in the data, while both phone columns go through
			// nullable readers.
			return new RepairOrders_0_Row(
				rdr.GetInt32                ( offset + 0 ),
				rdr.GetNullableString       ( offset + 1 ),
				rdr.GetNullableString       ( offset + 2 ),
				rdr.GetBoolean              ( offset + 3 )
			);
		}
		
		/// <summary>
		/// Reads the second result set; its CustomerId, PhoneDescription and PhoneNumber come from
		/// the work order's joined Customers row, not from the first result set.
		/// </summary>
		public static RepairOrders_1_Row ReadRepairOrders_1_RowByColumnName( SqlDataReader rdr )
		{
			if( rdr == null ) throw new ArgumentNullException( nameof(rdr) );
			// WorkOrderId, WoNumber, CreatedOn, CustomerId, VehicleId and OdometerIn use
			// non-nullable getters, while every other column may be NULL.
			return new RepairOrders_1_Row(
				rdr.GetInt32                ( "WorkOrderId"      ),
				rdr.GetInt32                ( "WoNumber"         ),
				rdr.GetNullableString       ( "Status"           ),
				rdr.GetNullableDateTime     ( "ArrivedOn"        ).SpecifyLocalKind(),
				rdr.GetNullableDateTime     ( "CanceledOn"       ).SpecifyLocalKind(),
				rdr.GetNullableDateTime     ( "CompletedOn"      ).SpecifyLocalKind(),
				rdr.GetDateTime             ( "CreatedOn"        ).SpecifyLocalKind(),
				rdr.GetNullableDateTime     ( "InvoicedOn"       ).SpecifyLocalKind(),
				rdr.GetNullableDateTime     ( "OriginalPrintDate").SpecifyLocalKind(),
				rdr.GetNullableDateTime     ( "PromisedOn"       ).SpecifyLocalKind(),
				rdr.GetNullableDateTime     ( "ScheduledOn"      ).SpecifyLocalKind(),
				rdr.GetInt32                ( "CustomerId"       ),
				rdr.GetNullableString       ( "CompanyName"      ),
				rdr.GetNullableString       ( "FirstName"        ),
				rdr.GetNullableString       ( "LastName"         ),
				rdr.GetNullableString       ( "PrimaryEmail"     ),
				rdr.GetInt32                ( "VehicleId"        ),
				rdr.GetNullableString       ( "Make"             ),
				rdr.GetNullableString       ( "Model"            ),
				rdr.GetNullableInt32        ( "Year"             ),
				rdr.GetNullableString       ( "LicenseState"     ),
				rdr.GetNullableString       ( "LicenseTag"       ),
				rdr.GetNullableString       ( "Vin"              ),
				rdr.GetDouble               ( "OdometerIn"       ),
				rdr.GetNullableString       ( "ContactName"      ),
				rdr.GetNullableString       ( "ContactPhone"     ),
				rdr.GetNullableString       ( "PhoneDescription" ),
				rdr.GetNullableString       ( "PhoneNumber"      )
			);
		}
		
		/// <summary>
		/// Positional twin of the by-name reader: ordinals 0 to 27 follow the second SELECT's
		/// column order shifted by offset, so a column added or moved in that SELECT has to be
		/// mirrored here.
		/// </summary>
		public static RepairOrders_1_Row ReadRepairOrders_1_RowByOrdinal( SqlDataReader rdr, int offset = 0 )
		{
			if( rdr == null ) throw new ArgumentNullException( nameof(rdr) );
			return new RepairOrders_1_Row(
				rdr.GetInt32                ( offset +  0 ),
				rdr.GetInt32                ( offset +  1 ),
				rdr.GetNullableString       ( offset +  2 ),
				rdr.GetNullableDateTime     ( offset +  3 ).SpecifyLocalKind(),
				rdr.GetNullableDateTime     ( offset +  4 ).SpecifyLocalKind(),
				rdr.GetNullableDateTime     ( offset +  5 ).SpecifyLocalKind(),
				rdr.GetDateTime             ( offset +  6 ).SpecifyLocalKind(),
				rdr.GetNullableDateTime     ( offset +  7 ).SpecifyLocalKind(),
				rdr.GetNullableDateTime     ( offset +  8 ).SpecifyLocalKind(),
				rdr.GetNullableDateTime     ( offset +  9 ).SpecifyLocalKind(),
				rdr.GetNullableDateTime     ( offset + 10 ).SpecifyLocalKind(),
				rdr.GetInt32                ( offset + 11 ),
				rdr.GetNullableString       ( offset + 12 ),
				rdr.GetNullableString       ( offset + 13 ),
				rdr.GetNullableString       ( offset + 14 ),
				rdr.GetNullableString       ( offset + 15 ),
				rdr.GetInt32                ( offset + 16 ),
				rdr.GetNullableString       ( offset + 17 ),
				rdr.GetNullableString       ( offset + 18 ),
				rdr.GetNullableInt32        ( offset + 19 ),
				rdr.GetNullableString       ( offset + 20 ),
				rdr.GetNullableString       ( offset + 21 ),
				rdr.GetNullableString       ( offset + 22 ),
				rdr.GetDouble               ( offset + 23 ),
				rdr.GetNullableString       ( offset + 24 ),
				rdr.GetNullableString       ( offset + 25 ),
				rdr.GetNullableString       ( offset + 26 ),
				rdr.GetNullableString       ( offset + 27 )
			);
		}
	}
	
	/// <summary>
	/// Immutable holder for one row of the first result set; each property is set once by the
	/// constructor.
	/// </summary>
	public class RepairOrders_0_Row {
		public RepairOrders_0_Row(
			int customerId,
			string phoneDescription,
			string phoneNumber,
			bool isPrimaryPhone
		)
		{
			this.CustomerId       = customerId;
			this.PhoneDescription = phoneDescription;
			this.PhoneNumber      = phoneNumber;
			this.IsPrimaryPhone   = isPrimaryPhone;
		}
				/// <summary>Non-null.</summary>
		public int CustomerId
		{
			get;
		}
				/// <summary>Nullable.</summary>
		public string PhoneDescription
		{
			get;
		}
				/// <summary>Nullable.</summary>
		public string PhoneNumber
		{
			get;
		}
				/// <summary>Non-null.</summary>
		public bool IsPrimaryPhone
		{
			get;
		}
	}
}
