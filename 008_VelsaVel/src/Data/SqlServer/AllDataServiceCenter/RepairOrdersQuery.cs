/*
 * Reads AllData service-center repair orders and maps them to the shared RepairOrder model.
 * GetRepairOrdersSql supplies the query text, taken from an override file when SqlOverrides finds
 * one and otherwise from the built-in constant. The caller runs it with a @status parameter, reads
 * each result row into a RepairOrdersRow with one of the two reader methods, then calls
 * ToRepairOrder. ExportTo writes the built-in text under the override file name as a starting
 * point for a custom query. An override must keep the column names for the by-name reader, or the
 * column order for the by-ordinal reader.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Data.SqlClient;
using VelsaVel.Model;
using Meldanor.Utility;

#nullable restore

namespace VelsaVel.Data.SqlServer.AllDataServiceCenter
{
    /// <summary>
    /// One row of the repair-order query, held as read-only properties in SELECT column order.
    /// ERCID, CustomerId, VehicleId and ERCStatus are read with the non-nullable getters. Every
    /// column reached through a LEFT OUTER JOIN is nullable because the join can leave it empty.
    /// </summary>
    public class RepairOrdersRow
    {
        public RepairOrdersRow(
            Int32 ercid, Int32? rONumber
          , DateTime? appointmentDate
          , DateTime? createDate
          , String eRCStatus
          , Int32 customerId
          , String? busName
          , String? nameFirst
          , String? nameLast
          , String? email
          , String? phone
          , String? busPhone
          , String? cell
          , String? pager
          , Int32 vehicleId
          , String? make
          , String? model
          , String? year
          , String? license
          , String? vin
          , Int32? currentMileage )
        {
            Ercid = ercid;
            RONumber = rONumber;
            AppointmentDate = appointmentDate;
            CreateDate = createDate;
            ERCStatus = eRCStatus;
            CustomerId = customerId;
            BusName = busName;
            NameFirst = nameFirst;
            NameLast = nameLast;
            Email = email;
            Phone = phone;
            BusPhone = busPhone;
            Cell = cell;
            Pager = pager;
            VehicleId = vehicleId;
            Make = make;
            Model = model;
            Year = year;
            License = license;
            Vin = vin;
            CurrentMileage = currentMileage;
        }

        public Int32            Ercid { get; }
        public Int32?      RONumber { get; }
        public DateTime?    AppointmentDate { get; }
        public DateTime?    CreateDate { get; }
        public String      ERCStatus { get; }
        public Int32        CustomerId { get; }
        public String?      BusName { get; }
        public String?      NameFirst { get; }
        public String?      NameLast { get; }
        public String?      Email { get; }
        public String?      Phone { get; }
        public String?      BusPhone { get; }
        public String?      Cell { get; }
        public String?      Pager { get; }
        public Int32        VehicleId { get; }
        public String?      Make { get; }
        public String?      Model { get; }
        public String?      Year { get; }
        public String?      License { get; }
        public String?      Vin { get; }
        public Int32?  CurrentMileage { get; }

        /// <summary>
        /// Maps the row onto RepairOrder. The three ids become DalrevoIdentifier values, the four
        /// phone columns become labelled PhoneNumber entries, and the text year becomes a model
        /// year. Everything this query does not select is passed as null, and the system name is
        /// always the fixed text "AllData/".
        /// </summary>
        public RepairOrder ToRepairOrder()
        {
            List<PhoneNumber> possibleNumbers = new List<PhoneNumber>()
            {
                PhoneNumber.FromNullableString( "Phone", this.Phone     ),
                PhoneNumber.FromNullableString( "Business", this.BusPhone  ),
                PhoneNumber.FromNullableString( "Cell", this.Cell      ),
                PhoneNumber.FromNullableString( "Pager", this.Pager     )
            };

            DalrevoIdentifier       roIdentifier  = this.Ercid.ToDalrevoIdentifier();
            String              roSystemName  = "AllData/";
            DalrevoIdentifier?      roNumber      = RONumber    .ToDalrevoIdentifier();
            String              roStatus      = ERCStatus;

            String?             customerFirstName       = NameFirst;
            String?             customerLastName        = NameLast;
            DalrevoIdentifier       customerIdentifier      = this.CustomerId.ToDalrevoIdentifier();
            String?             customerBusName         = this.BusName;
            String?             customerEmail           = this.Email;

            DalrevoIdentifier       vehicleIdentifier       = this.VehicleId.ToDalrevoIdentifier();
            String?             vehicleMake             = this.Make;
            String?             vehicleModel            = this.Model;
            // Year is held as text in the row, so ToVehicleModelYear turns it into the Int32? that
            // RepairOrder takes.
            Int32?              vehicleModelYear        = this.Year              .ToVehicleModelYear();
            String?             vehicleLicenseNumber    = this.License;
            String?             vehicleVinNumber        = this.Vin;
            Int32?              vehicleCurrentMileage   = this.CurrentMileage;

            IReadOnlyList< PhoneNumber >    customerPossibleNumbers = possibleNumbers.GetPresentCustomerPhones();

            DateTime?           dateRoCreated           = this.CreateDate;
            DateTime?           dateAppointment         = this.AppointmentDate;

            // Arguments are positional and must stay in RepairOrder's parameter order. Each null
            // fills a parameter for which this query has no column.
            RepairOrder ro = new RepairOrder(
                roIdentifier,
                roSystemName,
                roNumber,
                roStatus,
                customerIdentifier,
                customerFirstName,
                customerLastName,
                vehicleIdentifier,
                vehicleMake,
                vehicleModel,
                vehicleModelYear,
                vehicleCurrentMileage,
                customerPossibleNumbers,
                null,
                null,
                dateRoCreated,
                null,
                dateAppointment,
                null,
                null,
                null,
                null,
                null,
                null,
                null,
                null,
                customerBusName,
                customerEmail,
                null,
                null,
                vehicleLicenseNumber,
                vehicleVinNumber
            );

            return ro;
        }

    }

    public static class RepairOrdersQuery
    {
        /// <summary>
        /// An override file found by SqlOverrides wins over the built-in SQL. A null result means
        /// there is no override, and the constant is returned.
        /// </summary>
        public static String GetRepairOrdersSql()
        {
            String? customSql = SqlOverrides.TryGetSqlFile( SQLOVERRIDE_FILENAME );

            if( customSql != null )
            {
                return customSql;
            }

            return GetRepairOrders_SQL;
        }

        /// <summary>
        /// Writes the built-in SQL, never any override in effect, to outputDir under
        /// SQLOVERRIDE_FILENAME. It truncates any existing file and encodes as UTF-8 without a
        /// byte-order mark, so the file carries the name GetRepairOrdersSql looks up.
        /// </summary>
        internal static void ExportTo( DirectoryInfo outputDir )
        {
            using( FileStream fs = File2.TruncateOrCreateSequentialWriteFileStream( new FileInfo( Path.Combine( outputDir.FullName , SQLOVERRIDE_FILENAME ) ) ) )
            using( StreamWriter wtr = new StreamWriter( fs, Encoding2.Utf8NoBom ) )
            {
                wtr.Write( GetRepairOrders_SQL );
            }
        }

        /// <summary>
        /// Looks each column up by name, so it still works with an override that reorders columns,
        /// provided the names match those the built-in SELECT produces. Both date columns pass
        /// through SpecifyLocalKind.
        /// </summary>
        public static RepairOrdersRow ReadRepairOrdersRowByColumnName(SqlDataReader rdr)
        {
            if( rdr == null ) { throw new ArgumentNullException(nameof(rdr)); }

            return new RepairOrdersRow(
                ercid: rdr.GetInt32("ERCID"),
                rONumber: rdr.GetNullableInt32("RONumber"),
                appointmentDate: rdr.GetNullableDateTime("AppointmentDate").SpecifyLocalKind(),
                createDate: rdr.GetNullableDateTime("CreateDate").SpecifyLocalKind(),
                eRCStatus: rdr.GetString("ERCStatus"),
                customerId: rdr.GetInt32("CustomerId"),
                busName: rdr.GetNullableString("BusName"),
                nameFirst: rdr.GetNullableString("NameFirst"),
                nameLast: rdr.GetNullableString("NameLast"),
                email: rdr.GetNullableString("Email"),
                phone: rdr.GetNullableString("Phone"),
                busPhone: rdr.GetNullableString("BusPhone"),
                cell: rdr.GetNullableString("Cell"),
                pager: rdr.GetNullableString("Pager"),
                vehicleId: rdr.GetInt32("VehicleId"),
                make: rdr.GetNullableString("Make"),
                model: rdr.GetNullableString("Model"),
                year: rdr.GetNullableString("Year"),
                license: rdr.GetNullableString("License"),
                vin: rdr.GetNullableString("VIN"),
                currentMileage: rdr.GetNullableInt32("CurrentMileage")
            );
        }

        /// <summary>
        /// Reads columns by position starting at offset, for a result whose repair-order columns
        /// begin later in the row. With offset 2, ERCID is read from column 2 and CurrentMileage
        /// from column 22. The positions follow the built-in SELECT order.
        /// </summary>
        public static RepairOrdersRow ReadRepairOrdersRowByOrdinal(SqlDataReader rdr, Int32 offset = 0 )
        {
            if( rdr == null ) { throw new ArgumentNullException(nameof(rdr)); }

            return new RepairOrdersRow(
                ercid: rdr.GetInt32(offset + 0),
                rONumber: rdr.GetNullableInt32( offset + 1 ),
                appointmentDate: rdr.GetNullableDateTime(offset + 2).SpecifyLocalKind(),
                createDate: rdr.GetNullableDateTime(offset + 3).SpecifyLocalKind(),
                eRCStatus: rdr.GetString(offset + 4),
                customerId: rdr.GetInt32(offset + 5),
                busName: rdr.GetNullableString(offset + 6),
                nameFirst: rdr.GetNullableString(offset + 7),
                nameLast: rdr.GetNullableString(offset + 8),
                email: rdr.GetNullableString(offset + 9),
                phone: rdr.GetNullableString(offset + 10),
                busPhone: rdr.GetNullableString(offset + 11),
                cell: rdr.GetNullableString(offset + 12),
                pager: rdr.GetNullableString(offset + 13),
                vehicleId: rdr.GetInt32(offset + 14),
                make: rdr.GetNullableString(offset + 15),
                model: rdr.GetNullableString(offset + 16),
                year: rdr.GetNullableString(offset + 17),
                license: rdr.GetNullableString(offset + 18),
                vin: rdr.GetNullableString(offset + 19),
                currentMileage: rdr.GetNullableInt32(offset + 20)
            );
        }

        /// <summary>
        /// Shared by GetRepairOrdersSql and ExportTo, so the exported file and the looked-up
        /// override use the same name.
        /// </summary>
        internal const String SQLOVERRIDE_FILENAME = "SqlServer.AllDataServiceCenter.RepairOrdersQuery.sql";

        private const String GetRepairOrders_SQL = @"
SELECT
	[ercAll].ERCID,
	[ercAll].RONumber,
	[app].AppointmentDate,
	[ercAll].CreateDate,
	[ercAll].ERCStatus,
	[ercAll].CustomerId,
	[cus].BusName,
	[cus].NameFirst,
	[cus].NameLast,
	[cus].Email,
	[cus].Phone,
	[cus].BusPhone,
	[cus].Cell,
	[cus].Pager,
	[ercAll].VehicleId,
	[veh].Make,
	[veh].Model,
	[veh].[Year],
	[veh].License,
	[veh].VIN,
	[veh].CurrentMileage

FROM
	(
		SELECT
			ERCID,
			CustomerId,
			VehicleId,
			ERCStatus,
			RONumber,
			CreateDate
		FROM
			dbo.ERC

		UNION ALL

		SELECT
			ERCID,
			CustomerId,
			VehicleId,
			ERCStatus,
			RONumber,
			CreateDate
		FROM
			dbo.ERCHistory

	) AS [ercAll]

	LEFT OUTER JOIN dbo.Appointment AS [app] ON [app].ERCID      = [ercAll].ERCID
	LEFT OUTER JOIN dbo.Customer    AS [cus] ON [cus].CustomerID = [ercAll].CustomerID
	LEFT OUTER JOIN dbo.Vehicle     AS [veh] ON [veh].VehicleID  = [ercAll].VehicleID

WHERE
	ERCStatus = @status
;";
    }
}
