using System;
using System.IO;
using Microsoft.Data.SqlClient;
using System.Data;
using System.Text;
using Sfcd.Utility;
using System.Runtime.CompilerServices;

namespace VelsaVel.Data.SqlServer.ROWriter
{
	////////////////////// WorkOrdersQuery
	public static class WorkOrdersQuery
	{
		
		/// <summary>
		/// The file name a site uses to replace the built-in query, and also the name the export
		/// writes. An override must return the same column aliases, in the same order, or both
		/// readers below fail.
		/// </summary>
		internal const string SQLOVERRIDE_FILENAME = @"SqlServer.ROWriter.WorkOrdersQuery.sql";
		private const string WorkOrders_SQL = @"
SELECT



	r.row_GUID    AS RO_row_GUID,
	r.CSGUID      AS RO_CSGUID,
	r.LICNO       AS RO_LICNO,
	CONVERT( bigint, r.ROVERSION ) AS RO_RowVersion_Int64,
	r.REC_status  AS RO_REC_status,
	r.RO_NO       AS RO_RO_NO,
	r.MILAGE      AS RO_MILAGE,
	r.MileageIn   AS RO_MileageIn,
	r.RODATE      AS RO_RODATE,
	r.CREATED     AS RO_CREATED,
	r.ARRIVED     AS RO_ARRIVED,
	r.PROMISED    AS RO_PROMISED,
	r.PAY_DATE    AS RO_PAY_DATE,
	r.CLOSED      AS RO_CLOSED,
	r.[STATUS]    AS RO_STATUS,
	r.VEH_NO      AS RO_VEH_NO,
	r.CUST_NO     AS RO_CUST_NO,
	r.WRITER      AS RO_WRITER,
	r.PRIMARYTECH AS RO_PRIMARYTECH,
	r.RECOMENDS   AS RO_RECOMENDS,
	r.COMMENTS    AS RO_COMMENTS,
	r.CONCERNS    AS RO_CONCERNS,
	r.FTNotes     AS RO_FTNotes,
	v.row_GUID    AS Vehicle_row_GUID,
	v.CSGUID      AS Vehicle_CSGUID,
	v.LICNO       AS Vehicle_LICNO,
	CONVERT( bigint, v.ROVERSION ) AS Vehicle_ROVERSION_Int64,
	v.VEH_NO      AS Vehicle_VEH_NO,
	v.CUST_NO     AS Vehicle_CUST_NO,
	v.FLEET_NO    AS Vehicle_FLEET_NO,
	v.VIN         AS Vehicle_VIN,
	v.MAKE        AS Vehicle_MAKE,
	m.[DESC]      AS Vehicle_MAKEDESC,
	v.MODEL       AS Vehicle_MODEL,
	v.ENGINE      AS Vehicle_ENGINE,
	v.TRANS       AS Vehicle_TRANS,
	v.[YEAR]      AS Vehicle_YEAR,
	v.[STATE]     AS Vehicle_STATE,
	v.LICENSE     AS Vehicle_LICENSE,
	v.VNOTES      AS Vehicle_VNOTES,
	c.CSGUID      AS Customer_CSGUID,
	c.row_GUID    AS Customer_row_GUID,
	c.LICNO       AS Customer_LICNO,
	CONVERT( bigint, c.ROVERSION ) AS Customer_ROVERSION_Int64,
	c.CNOTES      AS Customer_CNOTES,
	c.[Hidden]    AS Customer_Hidden,
	c.FNAME       AS Customer_FNAME,
	c.LNAME       AS Customer_LNAME,
	c.BNAME       AS Customer_BNAME,
	ISNULL( c.EMAIL , N'' ) AS Customer_EMAIL1,
	ISNULL( c.EMAIL2, N'' ) AS Customer_EMAIL2,
	ISNULL( c.EMAIL3, N'' ) AS Customer_EMAIL3,
	ISNULL( c.[ADDRESS], N'' ) AS Customer_Address,
	ISNULL( c.CITY     , N'' ) AS Customer_AddrCity,
	ISNULL( c.[STATE]  , N'' ) AS Customer_AddrState,
	ISNULL( c.ZIP      , N'' ) AS Customer_AddrZip,
	ISNULL( c.PhDisplay, N'' ) AS Customer_PhoneDisplay ,
	ISNULL( c.AC1   , N'' )    AS Customer_AC1,
	ISNULL( c.PHONE1, N'' )    AS Customer_PHONE1,
	ISNULL( c.EXT1  , N'' )    AS Customer_EXT1,
	ISNULL( c.AC2   , N'' )    AS Customer_AC2,
	ISNULL( c.PHONE2, N'' )    AS Customer_PHONE2,
	ISNULL( c.EXT2  , N'' )    AS Customer_EXT2,
	ISNULL( c.AC3   , N'' )    AS Customer_AC3,
	ISNULL( c.PHONE3, N'' )    AS Customer_PHONE3,
	ISNULL( c.EXT3  , N'' )    AS Customer_EXT3,
	ISNULL( c.AC4   , N'' )    AS Customer_AC4,
	ISNULL( c.PHONE4, N'' )    AS Customer_PHONE4,
	ISNULL( c.EXT4  , N'' )    AS Customer_EXT4,
	ISNULL( c.AC5   , N'' )    AS Customer_AC5,
	ISNULL( c.PHONE5, N'' )    AS Customer_PHONE5,
	ISNULL( c.EXT5  , N'' )    AS Customer_EXT5,
	ISNULL( c.AC6   , N'' )    AS Customer_AC6,
	ISNULL( c.PHONE6, N'' )    AS Customer_PHONE6,
	ISNULL( c.EXT6  , N'' )    AS Customer_EXT6

FROM
	dbo.RO AS r
	LEFT OUTER JOIN dbo.Vehicle  AS v ON r.VEH_NO  = v.VEH_NO
	LEFT OUTER JOIN dbo.Customer AS c ON r.CUST_NO = c.CUST_NO
	LEFT OUTER JOIN dbo.MakeName AS m ON
		v.MAKE  = m.MAKE AND
		v.LICNO = m.LICNO

WHERE

	r.[STATUS] <> N'V'
	AND
	r.REC_Status = 1
	AND
	r.RO_NO IS NOT NULL;";

		/// <summary>
		/// Returns the site's override file if there is one; if TryGetSqlFile gives null, the
		/// built-in query is used.
		/// </summary>
		public static string GetWorkOrdersSql() {
			return SqlOverrides.TryGetSqlFile(SQLOVERRIDE_FILENAME) ?? WorkOrders_SQL;
		}

		// Exports SQL file.
		internal static void ExportTo(DirectoryInfo outputDir) {
			// Always writes the built-in query, even when an override is in use, so the export
			// works as a template. An existing file of that name is truncated and rewritten.
			using (FileStream fs = File2.TruncateOrCreateSequentialWriteFileStream(new FileInfo(Path.Combine(outputDir.FullName, SQLOVERRIDE_FILENAME)), FileShare.None, 4096))
			using (StreamWriter sw = new StreamWriter(fs, Encoding2.Utf8NoBom)) {
				sw.Write(WorkOrders_SQL);
			}
		}

		/// <summary>
		/// Reads one row by column alias, so it tolerates reordered columns in an override file but
		/// not renamed ones. Only the RO columns that the query guarantees are read as non-null.
		/// The vehicle and customer columns come from outer joins and may be null.
		/// </summary>
		public static WorkOrdersRow ReadWorkOrdersRowByColumnName(SqlDataReader rdr)
		{
			// Fails early with a clear error instead of a NullReferenceException on the first
			// read.
			if(rdr == null) throw new ArgumentNullException(nameof(rdr));

			// CREATED is read as a non-null DateTime, so a row with a null CREATED throws here.
			// Every date passes through SpecifyLocalKind and keeps its stored clock value.
			return new WorkOrdersRow(
				RO_row_GUID: rdr.GetGuid("RO_row_GUID"),
				RO_CSGUID: rdr.GetGuid("RO_CSGUID"),
				RO_LICNO: rdr.GetInt32("RO_LICNO"),
				RO_RowVersion_Int64: rdr.GetInt64("RO_RowVersion_Int64"),
				RO_REC_status: rdr.GetInt32("RO_REC_status"),
				RO_RO_NO: rdr.GetString("RO_RO_NO"),
				RO_MILAGE: rdr.GetNullableString("RO_MILAGE"),
				RO_MileageIn: rdr.GetNullableString("RO_MileageIn"),
				RO_RODATE: rdr.GetNullableDateTime("RO_RODATE").SpecifyLocalKind(),
				RO_CREATED: rdr.GetDateTime("RO_CREATED").SpecifyLocalKind(),
				RO_ARRIVED: rdr.GetNullableDateTime("RO_ARRIVED").SpecifyLocalKind(),
				RO_PROMISED: rdr.GetNullableDateTime("RO_PROMISED").SpecifyLocalKind(),
				RO_PAY_DATE: rdr.GetNullableDateTime("RO_PAY_DATE").SpecifyLocalKind(),
				RO_CLOSED: rdr.GetNullableDateTime("RO_CLOSED").SpecifyLocalKind(),
				RO_STATUS: rdr.GetNullableString("RO_STATUS"),
				RO_VEH_NO: rdr.GetNullableString("RO_VEH_NO"),
				RO_CUST_NO: rdr.GetNullableString("RO_CUST_NO"),
				RO_WRITER: rdr.GetNullableString("RO_WRITER"),
				RO_PRIMARYTECH: rdr.GetNullableString("RO_PRIMARYTECH"),
				RO_RECOMENDS: rdr.GetNullableString("RO_RECOMENDS"),
				RO_COMMENTS: rdr.GetNullableString("RO_COMMENTS"),
				RO_CONCERNS: rdr.GetNullableString("RO_CONCERNS"),
				RO_FTNotes: rdr.GetNullableString("RO_FTNotes"),
				Vehicle_row_GUID: rdr.GetNullableGuid("Vehicle_row_GUID"),
				Vehicle_CSGUID: rdr.GetNullableGuid("Vehicle_CSGUID"),
				Vehicle_LICNO: rdr.GetNullableInt32("Vehicle_LICNO"),
				Vehicle_ROVERSION_Int64: rdr.GetNullableInt64("Vehicle_ROVERSION_Int64"),
				Vehicle_VEH_NO: rdr.GetNullableString("Vehicle_VEH_NO"),
				Vehicle_CUST_NO: rdr.GetNullableString("Vehicle_CUST_NO"),
				Vehicle_FLEET_NO: rdr.GetNullableString("Vehicle_FLEET_NO"),
				Vehicle_VIN: rdr.GetNullableString("Vehicle_VIN"),
				Vehicle_MAKE: rdr.GetNullableString("Vehicle_MAKE"),
				Vehicle_MAKEDESC: rdr.GetNullableString("Vehicle_MAKEDESC"),
				Vehicle_MODEL: rdr.GetNullableString("Vehicle_MODEL"),
				Vehicle_ENGINE: rdr.GetNullableString("Vehicle_ENGINE"),
				Vehicle_TRANS: rdr.GetNullableString("Vehicle_TRANS"),
				Vehicle_YEAR: rdr.GetNullableString("Vehicle_YEAR"),
				Vehicle_STATE: rdr.GetNullableString("Vehicle_STATE"),
				Vehicle_LICENSE: rdr.GetNullableString("Vehicle_LICENSE"),
				Vehicle_VNOTES: rdr.GetNullableString("Vehicle_VNOTES"),
				Customer_CSGUID: rdr.GetNullableGuid("Customer_CSGUID"),
				Customer_row_GUID: rdr.GetNullableGuid("Customer_row_GUID"),
				Customer_LICNO: rdr.GetNullableInt32("Customer_LICNO"),
				Customer_ROVERSION_Int64: rdr.GetNullableInt64("Customer_ROVERSION_Int64"),
				Customer_CNOTES: rdr.GetNullableString("Customer_CNOTES"),
				Customer_Hidden: rdr.GetNullableBoolean("Customer_Hidden"),
				Customer_FNAME: rdr.GetNullableString("Customer_FNAME"),
				Customer_LNAME: rdr.GetNullableString("Customer_LNAME"),
				Customer_BNAME: rdr.GetNullableString("Customer_BNAME"),
				Customer_EMAIL1: rdr.GetString("Customer_EMAIL1"),
				Customer_EMAIL2: rdr.GetString("Customer_EMAIL2"),
				Customer_EMAIL3: rdr.GetString("Customer_EMAIL3"),
				Customer_Address: rdr.GetString("Customer_Address"),
				Customer_AddrCity: rdr.GetString("Customer_AddrCity"),
				Customer_AddrState: rdr.GetString("Customer_AddrState"),
				Customer_AddrZip: rdr.GetString("Customer_AddrZip"),
				Customer_PhoneDisplay: rdr.GetString("Customer_PhoneDisplay"),
				Customer_AC1: rdr.GetString("Customer_AC1"),
				Customer_PHONE1: rdr.GetString("Customer_PHONE1"),
				Customer_EXT1: rdr.GetString("Customer_EXT1"),
				Customer_AC2: rdr.GetString("Customer_AC2"),
				Customer_PHONE2: rdr.GetString("Customer_PHONE2"),
				Customer_EXT2: rdr.GetString("Customer_EXT2"),
				Customer_AC3: rdr.GetString("Customer_AC3"),
				Customer_PHONE3: rdr.GetString("Customer_PHONE3"),
				Customer_EXT3: rdr.GetString("Customer_EXT3"),
				Customer_AC4: rdr.GetString("Customer_AC4"),
				Customer_PHONE4: rdr.GetString("Customer_PHONE4"),
				Customer_EXT4: rdr.GetString("Customer_EXT4"),
				Customer_AC5: rdr.GetString("Customer_AC5"),
				Customer_PHONE5: rdr.GetString("Customer_PHONE5"),
				Customer_EXT5: rdr.GetString("Customer_EXT5"),
				Customer_AC6: rdr.GetString("Customer_AC6"),
				Customer_PHONE6: rdr.GetString("Customer_PHONE6"),
				Customer_EXT6: rdr.GetString("Customer_EXT6")
			);
		}

		/// <summary>
		/// Reads one row by position. Each index must match the SELECT list exactly: 75 columns,
		/// numbered offset+0 through offset+74. Adding, removing or moving a column in the query,
		/// or in an override file, shifts every later field without any error unless the types
		/// clash. The offset lets this row start after other columns in a wider result set. For
		/// example, with offset 3, RO_row_GUID is read from ordinal 3 and Customer_EXT6 from
		/// ordinal 77.
		/// </summary>
		public static WorkOrdersRow ReadWorkOrdersRowByOrdinal(SqlDataReader rdr, Int32 offset = 0)
		{
			// Fails early with a clear error instead of a NullReferenceException on the first
			// read.
			if(rdr == null) throw new ArgumentNullException(nameof(rdr));

			// Nullable and non-null readers follow the same pattern as the by-name reader. The two
			// methods must be kept in step whenever a column changes.
			return new WorkOrdersRow(
				RO_row_GUID: rdr.GetGuid(offset + 0),
				RO_CSGUID: rdr.GetGuid(offset + 1),
				RO_LICNO: rdr.GetInt32(offset + 2),
				RO_RowVersion_Int64: rdr.GetInt64(offset + 3),
				RO_REC_status: rdr.GetInt32(offset + 4),
				RO_RO_NO: rdr.GetString(offset + 5),
				RO_MILAGE: rdr.GetNullableString(offset + 6),
				RO_MileageIn: rdr.GetNullableString(offset + 7),
				RO_RODATE: rdr.GetNullableDateTime(offset + 8).SpecifyLocalKind(),
				RO_CREATED: rdr.GetDateTime(offset + 9).SpecifyLocalKind(),
				RO_ARRIVED: rdr.GetNullableDateTime(offset + 10).SpecifyLocalKind(),
				RO_PROMISED: rdr.GetNullableDateTime(offset + 11).SpecifyLocalKind(),
				RO_PAY_DATE: rdr.GetNullableDateTime(offset + 12).SpecifyLocalKind(),
				RO_CLOSED: rdr.GetNullableDateTime(offset + 13).SpecifyLocalKind(),
				RO_STATUS: rdr.GetNullableString(offset + 14),
				RO_VEH_NO: rdr.GetNullableString(offset + 15),
				RO_CUST_NO: rdr.GetNullableString(offset + 16),
				RO_WRITER: rdr.GetNullableString(offset + 17),
				RO_PRIMARYTECH: rdr.GetNullableString(offset + 18),
				RO_RECOMENDS: rdr.GetNullableString(offset + 19),
				RO_COMMENTS: rdr.GetNullableString(offset + 20),
				RO_CONCERNS: rdr.GetNullableString(offset + 21),
				RO_FTNotes: rdr.GetNullableString(offset + 22),
				Vehicle_row_GUID: rdr.GetNullableGuid(offset + 23),
				Vehicle_CSGUID: rdr.GetNullableGuid(offset + 24),
				Vehicle_LICNO: rdr.GetNullableInt32(offset + 25),
				Vehicle_ROVERSION_Int64: rdr.GetNullableInt64(offset + 26),
				Vehicle_VEH_NO: rdr.GetNullableString(offset + 27),
				Vehicle_CUST_NO: rdr.GetNullableString(offset + 28),
				Vehicle_FLEET_NO: rdr.GetNullableString(offset + 29),
				Vehicle_VIN: rdr.GetNullableString(offset + 30),
				Vehicle_MAKE: rdr.GetNullableString(offset + 31),
				Vehicle_MAKEDESC: rdr.GetNullableString(offset + 32),
				Vehicle_MODEL: rdr.GetNullableString(offset + 33),
				Vehicle_ENGINE: rdr.GetNullableString(offset + 34),
				Vehicle_TRANS: rdr.GetNullableString(offset + 35),
				Vehicle_YEAR: rdr.GetNullableString(offset + 36),
				Vehicle_STATE: rdr.GetNullableString(offset + 37),
				Vehicle_LICENSE: rdr.GetNullableString(offset + 38),
				Vehicle_VNOTES: rdr.GetNullableString(offset + 39),
				Customer_CSGUID: rdr.GetNullableGuid(offset + 40),
				Customer_row_GUID: rdr.GetNullableGuid(offset + 41),
				Customer_LICNO: rdr.GetNullableInt32(offset + 42),
				Customer_ROVERSION_Int64: rdr.GetNullableInt64(offset + 43),
				Customer_CNOTES: rdr.GetNullableString(offset + 44),
				Customer_Hidden: rdr.GetNullableBoolean(offset + 45),
				Customer_FNAME: rdr.GetNullableString(offset + 46),
				Customer_LNAME: rdr.GetNullableString(offset + 47),
				Customer_BNAME: rdr.GetNullableString(offset + 48),
				Customer_EMAIL1: rdr.GetString(offset + 49),
				Customer_EMAIL2: rdr.GetString(offset + 50),
				Customer_EMAIL3: rdr.GetString(offset + 51),
				Customer_Address: rdr.GetString(offset + 52),
				Customer_AddrCity: rdr.GetString(offset + 53),
				Customer_AddrState: rdr.GetString(offset + 54),
				Customer_AddrZip: rdr.GetString(offset + 55),
				Customer_PhoneDisplay: rdr.GetString(offset + 56),
				Customer_AC1: rdr.GetString(offset + 57),
				Customer_PHONE1: rdr.GetString(offset + 58),
				Customer_EXT1: rdr.GetString(offset + 59),
				Customer_AC2: rdr.GetString(offset + 60),
				Customer_PHONE2: rdr.GetString(offset + 61),
				Customer_EXT2: rdr.GetString(offset + 62),
				Customer_AC3: rdr.GetString(offset + 63),
				Customer_PHONE3: rdr.GetString(offset + 64),
				Customer_EXT3: rdr.GetString(offset + 65),
				Customer_AC4: rdr.GetString(offset + 66),
				Customer_PHONE4: rdr.GetString(offset + 67),
				Customer_EXT4: rdr.GetString(offset + 68),
				Customer_AC5: rdr.GetString(offset + 69),
				Customer_PHONE5: rdr.GetString(offset + 70),
				Customer_EXT5: rdr.GetString(offset + 71),
				Customer_AC6: rdr.GetString(offset + 72),
				Customer_PHONE6: rdr.GetString(offset + 73),
				Customer_EXT6: rdr.GetString(offset + 74)
			);
		}
	}
	////////////////////// AppSchemaVersionRow
	public class AppSchemaVersionRow
	{

		/// <summary>
		/// Holds an application name, a release string and a release date, exactly as supplied.
		/// Nothing here is validated or normalised.
		/// </summary>
		public AppSchemaVersionRow(
			string appName,
			string releaseVer,
			DateTime releaseDate
		)
		{
			this.AppName = appName;
			this.ReleaseVer = releaseVer;
			this.ReleaseDate = releaseDate;
		}

		public string AppName { get; }
		public string ReleaseVer { get; }
		public DateTime ReleaseDate { get; }
	}
	////////////////////// PhoneFields
	public class PhoneFields
	{

		/// <summary>
		/// Holds up to six phone values and three email values. No check is made for null or empty
		/// values.
		/// </summary>
		public PhoneFields(
			string phone1,
			string phone2,
			string phone3,
			string phone4,
			string phone5,
			string phone6,
			string email1,
			string email2,
			string email3
		)
		{
			this.Phone1 = phone1;
			this.Phone2 = phone2;
			this.Phone3 = phone3;
			this.Phone4 = phone4;
			this.Phone5 = phone5;
			this.Phone6 = phone6;
			this.Email1 = email1;
			this.Email2 = email2;
			this.Email3 = email3;
		}

		public string Phone1 { get; }
		public string Phone2 { get; }
		public string Phone3 { get; }
		public string Phone4 { get; }
		public string Phone5 { get; }
		public string Phone6 { get; }
		public string Email1 { get; }
		public string Email2 { get; }
		public string Email3 { get; }
	}
	////////////////////// EntityFields
	public class EntityFields
	{

		/// <summary>
		/// A set of twelve vehicle-related values, stored unchanged. Boxfer is the only one that is
		/// not a string.
		/// </summary>
		public EntityFields(
			bool boxfer,
			string vehicle,
			string year,
			string make,
			string model,
			string license,
			string vin,
			string engine,
			string trans,
			string mileage,
			string inspection,
			string summarybreakout
		)
		{
			this.Boxfer = boxfer;
			this.Vehicle = vehicle;
			this.Year = year;
			this.Make = make;
			this.Model = model;
			this.License = license;
			this.Vin = vin;
			this.Engine = engine;
			this.Trans = trans;
			this.Mileage = mileage;
			this.Inspection = inspection;
			this.Summarybreakout = summarybreakout;
		}

		public bool Boxfer { get; }
		public string Vehicle { get; }
		public string Year { get; }
		public string Make { get; }
		public string Model { get; }
		public string License { get; }
		public string Vin { get; }
		public string Engine { get; }
		public string Trans { get; }
		public string Mileage { get; }
		public string Inspection { get; }
		public string Summarybreakout { get; }
	}
	////////////////////// S2Options
	public class S2Options
	{

		/// <summary>
		/// Two mileage prompt flags and the raw options string. The string is kept as given and is
		/// not parsed here.
		/// </summary>
		public S2Options(
			bool askMileageopen,
			bool askMileageclose,
			string optionsString
		)
		{
			this.AskMileageopen = askMileageopen;
			this.AskMileageclose = askMileageclose;
			this.OptionsString = optionsString;
		}

		public bool AskMileageopen { get; }
		public bool AskMileageclose { get; }
		public string OptionsString { get; }
	}
	////////////////////// StatusValuesRow
	public class StatusValuesRow
	{

		/// <summary>
		/// Pairs a status value with its count. The count is not range-checked.
		/// </summary>
		public StatusValuesRow(
			string rOWriterStatus,
			int count
		)
		{
			this.ROWriterStatus = rOWriterStatus;
			this.Count = count;
		}

		public string ROWriterStatus { get; }
		public int Count { get; }
	}
}
