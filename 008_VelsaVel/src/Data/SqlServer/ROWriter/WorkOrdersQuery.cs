/*
 * Reads open work orders from SQL Server by joining each repair-order row with its vehicle,
 * customer and make description, and maps every result row to a WorkOrdersRow. The query text
 * comes from an override file when one is found, otherwise from the embedded default, and the
 * default can be written out to a file under the same name. Callers get the SQL from
 * GetWorkOrdersSql, run it themselves, and then call one of the two readers once per row. The
 * readers depend on the query's column aliases or its exact column order. The remaining classes
 * are immutable value holders whose get-only properties are set once in their constructors.
 */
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
		/// One name serves both the override lookup in GetWorkOrdersSql and the file written by
		/// ExportTo, so both refer to the same file name.
		/// </summary>
		internal const string SQLOVERRIDE_FILENAME = @"SqlServer.ROWriter.WorkOrdersQuery.sql";
		/// <summary>
		/// The LEFT OUTER JOINs keep a repair order even when no vehicle, customer or make row
		/// matches, so every Vehicle_ and Customer_ column can come back NULL; the readers use
		/// nullable getters for those. Customer contact columns are wrapped in ISNULL so they are
		/// never NULL and are read with plain GetString. RO_NO IS NOT NULL lets RO_RO_NO be read as
		/// non-null too. A NULL STATUS also fails the &lt;&gt; test, so such rows are dropped.
		/// ROVERSION is converted to bigint so it can be read with GetInt64. The select produces 75
		/// columns whose order the ordinal reader depends on.
		/// </summary>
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
		/// The embedded query is used only when TryGetSqlFile returns null. Any non-null override
		/// text replaces it entirely, so that text must still supply every alias, or the exact
		/// column order, that the reader in use expects.
		/// </summary>
		public static string GetWorkOrdersSql() {
			return SqlOverrides.TryGetSqlFile(SQLOVERRIDE_FILENAME) ?? WorkOrders_SQL;
		}

		// Exports SQL file.
		internal static void ExportTo(DirectoryInfo outputDir) {
			// The file is created, or truncated if it already exists, in outputDir under the
			// override file name, and it is opened with FileShare.None, so no other handle can
			// share it during the write.
			using (FileStream fs = File2.TruncateOrCreateSequentialWriteFileStream(new FileInfo(Path.Combine(outputDir.FullName, SQLOVERRIDE_FILENAME)), FileShare.None, 4096))
			using (StreamWriter sw = new StreamWriter(fs, Encoding2.Utf8NoBom)) {
				// Always writes the embedded default text, never the result of GetWorkOrdersSql,
				// so an override that is in effect is not copied out. The text is written as UTF-8
				// without a byte order mark.
				sw.Write(WorkOrders_SQL);
			}
		}

		/// <summary>
		/// Maps the reader's current row to a WorkOrdersRow by looking up each column by its alias.
		/// Column order does not matter here, so an override may reorder or add columns as long as
		/// every alias remains. The RO_ identity columns, RO_CREATED and the ISNULL-wrapped
		/// customer columns use non-nullable getters because the query's filter or ISNULL keeps
		/// them from being NULL in the default SQL. Each date is passed through SpecifyLocalKind
		/// before it is stored.
		/// </summary>
		public static WorkOrdersRow ReadWorkOrdersRowByColumnName(SqlDataReader rdr)
		{
			// Rejects a null reader before any column is touched.
			if(rdr == null) throw new ArgumentNullException(nameof(rdr));

			return new WorkOrdersRow(
				roRowGuid: rdr.GetGuid("RO_row_GUID"),
				roCsguid: rdr.GetGuid("RO_CSGUID"),
				roLicno: rdr.GetInt32("RO_LICNO"),
				rO_RowVersion_Int64: rdr.GetInt64("RO_RowVersion_Int64"),
				roRecStatus: rdr.GetInt32("RO_REC_status"),
				rO_RO_NO: rdr.GetString("RO_RO_NO"),
				roMilage: rdr.GetNullableString("RO_MILAGE"),
				roMileagein: rdr.GetNullableString("RO_MileageIn"),
				roRodate: rdr.GetNullableDateTime("RO_RODATE").SpecifyLocalKind(),
				roCreated: rdr.GetDateTime("RO_CREATED").SpecifyLocalKind(),
				roArrived: rdr.GetNullableDateTime("RO_ARRIVED").SpecifyLocalKind(),
				roPromised: rdr.GetNullableDateTime("RO_PROMISED").SpecifyLocalKind(),
				roPayDate: rdr.GetNullableDateTime("RO_PAY_DATE").SpecifyLocalKind(),
				roClosed: rdr.GetNullableDateTime("RO_CLOSED").SpecifyLocalKind(),
				roStatus: rdr.GetNullableString("RO_STATUS"),
				roVehNo: rdr.GetNullableString("RO_VEH_NO"),
				roCustNo: rdr.GetNullableString("RO_CUST_NO"),
				roWriter: rdr.GetNullableString("RO_WRITER"),
				roPrimarytech: rdr.GetNullableString("RO_PRIMARYTECH"),
				roRecomends: rdr.GetNullableString("RO_RECOMENDS"),
				roComments: rdr.GetNullableString("RO_COMMENTS"),
				roConcerns: rdr.GetNullableString("RO_CONCERNS"),
				roFtnotes: rdr.GetNullableString("RO_FTNotes"),
				vehicleRowGuid: rdr.GetNullableGuid("Vehicle_row_GUID"),
				vehicleCsguid: rdr.GetNullableGuid("Vehicle_CSGUID"),
				vehicleLicno: rdr.GetNullableInt32("Vehicle_LICNO"),
				vehicleRoversionInt64: rdr.GetNullableInt64("Vehicle_ROVERSION_Int64"),
				vehicleVehNo: rdr.GetNullableString("Vehicle_VEH_NO"),
				vehicleCustNo: rdr.GetNullableString("Vehicle_CUST_NO"),
				vehicleFleetNo: rdr.GetNullableString("Vehicle_FLEET_NO"),
				vehicleVin: rdr.GetNullableString("Vehicle_VIN"),
				vehicleMake: rdr.GetNullableString("Vehicle_MAKE"),
				vehicleMakedesc: rdr.GetNullableString("Vehicle_MAKEDESC"),
				vehicleModel: rdr.GetNullableString("Vehicle_MODEL"),
				vehicleEngine: rdr.GetNullableString("Vehicle_ENGINE"),
				vehicleTrans: rdr.GetNullableString("Vehicle_TRANS"),
				vehicleYear: rdr.GetNullableString("Vehicle_YEAR"),
				vehicleState: rdr.GetNullableString("Vehicle_STATE"),
				vehicleLicense: rdr.GetNullableString("Vehicle_LICENSE"),
				vehicleVnotes: rdr.GetNullableString("Vehicle_VNOTES"),
				customerCsguid: rdr.GetNullableGuid("Customer_CSGUID"),
				customerRowGuid: rdr.GetNullableGuid("Customer_row_GUID"),
				customerLicno: rdr.GetNullableInt32("Customer_LICNO"),
				customerRoversionInt64: rdr.GetNullableInt64("Customer_ROVERSION_Int64"),
				customerCnotes: rdr.GetNullableString("Customer_CNOTES"),
				customerHidden: rdr.GetNullableBoolean("Customer_Hidden"),
				customerFname: rdr.GetNullableString("Customer_FNAME"),
				customerLname: rdr.GetNullableString("Customer_LNAME"),
				customerBname: rdr.GetNullableString("Customer_BNAME"),
				customerEmail1: rdr.GetString("Customer_EMAIL1"),
				customerEmail2: rdr.GetString("Customer_EMAIL2"),
				customerEmail3: rdr.GetString("Customer_EMAIL3"),
				customerAddress: rdr.GetString("Customer_Address"),
				customerAddrcity: rdr.GetString("Customer_AddrCity"),
				customerAddrstate: rdr.GetString("Customer_AddrState"),
				customerAddrzip: rdr.GetString("Customer_AddrZip"),
				customerPhonedisplay: rdr.GetString("Customer_PhoneDisplay"),
				customerAc1: rdr.GetString("Customer_AC1"),
				customerPhone1: rdr.GetString("Customer_PHONE1"),
				customerExt1: rdr.GetString("Customer_EXT1"),
				customerAc2: rdr.GetString("Customer_AC2"),
				customerPhone2: rdr.GetString("Customer_PHONE2"),
				customerExt2: rdr.GetString("Customer_EXT2"),
				customerAc3: rdr.GetString("Customer_AC3"),
				customerPhone3: rdr.GetString("Customer_PHONE3"),
				customerExt3: rdr.GetString("Customer_EXT3"),
				customerAc4: rdr.GetString("Customer_AC4"),
				customerPhone4: rdr.GetString("Customer_PHONE4"),
				customerExt4: rdr.GetString("Customer_EXT4"),
				customerAc5: rdr.GetString("Customer_AC5"),
				customerPhone5: rdr.GetString("Customer_PHONE5"),
				customerExt5: rdr.GetString("Customer_EXT5"),
				customerAc6: rdr.GetString("Customer_AC6"),
				customerPhone6: rdr.GetString("Customer_PHONE6"),
				customerExt6: rdr.GetString("Customer_EXT6")
			);
		}

		/// <summary>
		/// Maps the current row by position, reading the 75 columns from offset through offset + 74
		/// in the order of the default SELECT: RO fields at 0–22, vehicle fields at 23–39 and
		/// customer fields at 40–74. The offset allows these columns to sit after others in a wider
		/// result set; for example, with offset 3, RO_row_GUID is read from index 3 and
		/// Customer_EXT6 from index 77. An override that inserts or reorders columns shifts every
		/// later read out of alignment.
		/// </summary>
		public static WorkOrdersRow ReadWorkOrdersRowByOrdinal(SqlDataReader rdr, Int32 offset = 0)
		{
			// Rejects a null reader before any ordinal is read.
			if(rdr == null) throw new ArgumentNullException(nameof(rdr));

			// The argument order here matches the SELECT list one-to-one, so a column added to the
			// query at any position other than the end requires every later index to change.
			return new WorkOrdersRow(
				roRowGuid: rdr.GetGuid(offset + 0),
				roCsguid: rdr.GetGuid(offset + 1),
				roLicno: rdr.GetInt32(offset + 2),
				rO_RowVersion_Int64: rdr.GetInt64(offset + 3),
				roRecStatus: rdr.GetInt32(offset + 4),
				rO_RO_NO: rdr.GetString(offset + 5),
				roMilage: rdr.GetNullableString(offset + 6),
				roMileagein: rdr.GetNullableString(offset + 7),
				roRodate: rdr.GetNullableDateTime(offset + 8).SpecifyLocalKind(),
				roCreated: rdr.GetDateTime(offset + 9).SpecifyLocalKind(),
				roArrived: rdr.GetNullableDateTime(offset + 10).SpecifyLocalKind(),
				roPromised: rdr.GetNullableDateTime(offset + 11).SpecifyLocalKind(),
				roPayDate: rdr.GetNullableDateTime(offset + 12).SpecifyLocalKind(),
				roClosed: rdr.GetNullableDateTime(offset + 13).SpecifyLocalKind(),
				roStatus: rdr.GetNullableString(offset + 14),
				roVehNo: rdr.GetNullableString(offset + 15),
				roCustNo: rdr.GetNullableString(offset + 16),
				roWriter: rdr.GetNullableString(offset + 17),
				roPrimarytech: rdr.GetNullableString(offset + 18),
				roRecomends: rdr.GetNullableString(offset + 19),
				roComments: rdr.GetNullableString(offset + 20),
				roConcerns: rdr.GetNullableString(offset + 21),
				roFtnotes: rdr.GetNullableString(offset + 22),
				vehicleRowGuid: rdr.GetNullableGuid(offset + 23),
				vehicleCsguid: rdr.GetNullableGuid(offset + 24),
				vehicleLicno: rdr.GetNullableInt32(offset + 25),
				vehicleRoversionInt64: rdr.GetNullableInt64(offset + 26),
				vehicleVehNo: rdr.GetNullableString(offset + 27),
				vehicleCustNo: rdr.GetNullableString(offset + 28),
				vehicleFleetNo: rdr.GetNullableString(offset + 29),
				vehicleVin: rdr.GetNullableString(offset + 30),
				vehicleMake: rdr.GetNullableString(offset + 31),
				vehicleMakedesc: rdr.GetNullableString(offset + 32),
				vehicleModel: rdr.GetNullableString(offset + 33),
				vehicleEngine: rdr.GetNullableString(offset + 34),
				vehicleTrans: rdr.GetNullableString(offset + 35),
				vehicleYear: rdr.GetNullableString(offset + 36),
				vehicleState: rdr.GetNullableString(offset + 37),
				vehicleLicense: rdr.GetNullableString(offset + 38),
				vehicleVnotes: rdr.GetNullableString(offset + 39),
				customerCsguid: rdr.GetNullableGuid(offset + 40),
				customerRowGuid: rdr.GetNullableGuid(offset + 41),
				customerLicno: rdr.GetNullableInt32(offset + 42),
				customerRoversionInt64: rdr.GetNullableInt64(offset + 43),
				customerCnotes: rdr.GetNullableString(offset + 44),
				customerHidden: rdr.GetNullableBoolean(offset + 45),
				customerFname: rdr.GetNullableString(offset + 46),
				customerLname: rdr.GetNullableString(offset + 47),
				customerBname: rdr.GetNullableString(offset + 48),
				customerEmail1: rdr.GetString(offset + 49),
				customerEmail2: rdr.GetString(offset + 50),
				customerEmail3: rdr.GetString(offset + 51),
				customerAddress: rdr.GetString(offset + 52),
				customerAddrcity: rdr.GetString(offset + 53),
				customerAddrstate: rdr.GetString(offset + 54),
				customerAddrzip: rdr.GetString(offset + 55),
				customerPhonedisplay: rdr.GetString(offset + 56),
				customerAc1: rdr.GetString(offset + 57),
				customerPhone1: rdr.GetString(offset + 58),
				customerExt1: rdr.GetString(offset + 59),
				customerAc2: rdr.GetString(offset + 60),
				customerPhone2: rdr.GetString(offset + 61),
				customerExt2: rdr.GetString(offset + 62),
				customerAc3: rdr.GetString(offset + 63),
				customerPhone3: rdr.GetString(offset + 64),
				customerExt3: rdr.GetString(offset + 65),
				customerAc4: rdr.GetString(offset + 66),
				customerPhone4: rdr.GetString(offset + 67),
				customerExt4: rdr.GetString(offset + 68),
				customerAc5: rdr.GetString(offset + 69),
				customerPhone5: rdr.GetString(offset + 70),
				customerExt5: rdr.GetString(offset + 71),
				customerAc6: rdr.GetString(offset + 72),
				customerPhone6: rdr.GetString(offset + 73),
				customerExt6: rdr.GetString(offset + 74)
			);
		}
	}
	////////////////////// AppSchemaVersionRow
	public class AppSchemaVersionRow
	{

		/// <summary>
		/// Holds one application name, release version string and release date, each set only here
		/// and exposed through get-only properties.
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
		/// Takes the six phone values first and the three email values after them. Because every
		/// parameter is a string, arguments passed in a different order still compile and are
		/// stored under the wrong property.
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
			// Each value is stored unchanged, and there is no validation, so null or empty strings
			// pass through as given.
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
		/// The single bool comes first, followed by eleven strings that are bound only by position.
		/// A call site that swaps two of those strings compiles without complaint, so named
		/// arguments help keep the mapping right.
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
			// Assignments copy the parameters one-to-one into the get-only properties, and nothing
			// else touches them afterwards.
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
		/// Holds two independent flags along with a free-form options string. The constructor does
		/// not derive either flag from the string or check the two against each other.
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
		/// Pairs a status string with an integer count. The constructor accepts any count,
		/// including zero or a negative value, and stores it unchanged.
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
