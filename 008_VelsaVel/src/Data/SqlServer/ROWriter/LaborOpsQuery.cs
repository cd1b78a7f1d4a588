using System;
using System.Linq;
using System.Text;

using Meldanor.Utility;

using Microsoft.Data.SqlClient;

using VelsaVel.Data;


#if WINDOWS
using VelsaVel.ElevateDbUtility.Models;

using Elevate.ElevateDB.Data;
using static VelsaVel.ElevateDbUtility.ElevateDbConstants;
#endif


#nullable enable

namespace VelsaVel.Data.SqlServer.ROWriter
{
	public static class LaborOpsQuery
	{
		internal const String SQLOVERRIDE_FILENAME = "SqlServer.ROWriter.LaborOpsQuery.sql";

		private const String GetLaborOps_SQL =
		"""

		SELECT

			lo.CATAGORY              AS LaborOp_CATAGORY,
			lo.LABOR_OP              AS LaborOp_LABOR_OP,
			lo.DESC_LINES            AS LaborOp_DESC_LINES,
			lo.LABORLOOKUP           AS LaborOp_LABORLOOKUP,
			lo."TIME"                AS LaborOp_TIME,
			lo.RATE                  AS LaborOp_RATE,
			lo.CHARGE                AS LaborOp_CHARGE,
			CASE ISNULL( lo.Inactive, 0 )
				WHEN 0 THEN CONVERT(bit,0)
				ELSE        CONVERT(bit,1)
			END                      AS LaborOp_Inactive,
			lo.row_GUID              AS LaborOp_row_GUID,
			lo.ROWID                 AS LaborOp_ROWID,
			lo.CSGUID                AS LaborOp_CSGUID,
			lo.LICNO                 AS LaborOp_LICNO,
			c .CSGUID                AS Category_CSGUID,
			c .row_GUID              AS Category_row_GUID,
			c .LICNO                 AS Category_LICNO,
			c .DESCRIPT              AS Category_DESCRIPT,
			CASE ISNULL( c.Inactive, 0 )
				WHEN 0 THEN CONVERT(bit,0)
				ELSE        CONVERT(bit,1)
			END                      AS Category_Inactive

		FROM
			dbo.Labor_Op AS lo
			INNER JOIN dbo.Catagory AS c ON lo.CATAGORY = c.CATAGORY
		;

		-- Also, no `ORDER BY` as we can do that in-proc too (and avoids SQL Server's warnings about excessive memory-grants for suboptimal sorting).
		""";

		/// <summary>Gets query-text from the `sql` subdirectory if the file exists, otherwise uses the built-in query-text.</summary>
		public static String GetLaborOpsSql()
		{
			return SqlOverrides.TryGetSqlFile( SQLOVERRIDE_FILENAME ) ?? GetLaborOps_SQL;
		}

		internal static void ExportTo( System.IO.DirectoryInfo outputDir )
		{
			using( var f = Meldanor.Utility.File2.TruncateOrCreateSequentialWriteFileStream( new System.IO.FileInfo( System.IO.Path.Combine( outputDir.FullName, SQLOVERRIDE_FILENAME ) ), System.IO.FileShare.None, writeBufferSize: 4 * 1024 ) )
			using( System.IO.StreamWriter wtr = new System.IO.StreamWriter( f, Meldanor.Utility.Encoding2.Utf8NoBom ) )
			{
				wtr.Write( GetLaborOps_SQL );
			}
		}

		public static LaborOpsRow ReadLaborOpsRowByColumnName( SqlDataReader rdr )
		{
			if( rdr is null ) throw new ArgumentNullException(nameof(rdr));

			return new LaborOpsRow(
				laboropCatagory        : rdr.GetString ( "LaborOp_CATAGORY"        ),
				laboropLaborOp        : rdr.GetString ( "LaborOp_LABOR_OP"        ),
				laboropDescLines      : rdr.GetNullableString ( "LaborOp_DESC_LINES"      ),
				laboropLaborlookup     : rdr.GetNullableString ( "LaborOp_LABORLOOKUP"     ),
				laboropTime            : rdr.GetNullableDouble(  "LaborOp_TIME"            ),
				laboropRate            : rdr.GetNullableDouble(  "LaborOp_RATE"            ),
				laboropCharge          : rdr.GetNullableDecimal( "LaborOp_CHARGE"          ),
				laboropInactive        : rdr.GetNullableBoolean( "LaborOp_Inactive"        ),
				laboropRowGuid        : rdr.GetGuid( "LaborOp_row_GUID"        ),
				laboropRowid           : rdr.GetGuid( "LaborOp_ROWID"           ),
				laboropCsguid          : rdr.GetGuid( "LaborOp_CSGUID"          ),
				laboropLicno           : rdr.GetInt32( "LaborOp_LICNO"           ),
				categoryCsguid         : rdr.GetGuid( "Category_CSGUID"         ),
				categoryRowGuid       : rdr.GetGuid( "Category_row_GUID"       ),
				categoryLicno          : rdr.GetInt32( "Category_LICNO"          ),
				categoryDescript       : rdr.GetNullableString ( "Category_DESCRIPT"       ),
				categoryInactive       : rdr.GetNullableBoolean( "Category_Inactive"       )
			);
		}

		public static LaborOpsRow ReadLaborOpsRowByOrdinal( SqlDataReader rdr, int offset = 0 )
		{
			if( rdr is null ) throw new ArgumentNullException(nameof(rdr));

			return new LaborOpsRow(
				laboropCatagory        :          rdr.GetString( offset +  0 ), // <TABLE COLUMN-NAME="CATAGORY"        TYPE="TEXT (3)"          NULLABLE="FALSE" DESCRIPTION="" RELATED-TO="Catagory" VALIDATE_RULE="Exist :2,Catagory" DEFAULT="" CALCULATION="" PREVIOUSNAME="" />
				laboropLaborOp        :          rdr.GetString( offset +  1 ), // <TABLE COLUMN-NAME="LABOR_OP"        TYPE="TEXT (6)"          NULLABLE="FALSE" DESCRIPTION="" RELATED-TO="" DEFAULT="" CALCULATION="" PREVIOUSNAME="" />
				laboropDescLines      : rdr.GetNullableString ( offset +  2 ), // <TABLE COLUMN-NAME="DESC_LINES"      TYPE="MEMO (10)"         NULLABLE="FALSE" DESCRIPTION="" RELATED-TO="" DEFAULT="" CALCULATION="" PREVIOUSNAME="" />
				laboropLaborlookup     : rdr.GetNullableString ( offset +  3 ), // <TABLE COLUMN-NAME="LABORLOOKUP"     TYPE="TEXT (1)"          NULLABLE="FALSE" DESCRIPTION="" RELATED-TO="" DEFAULT="" CALCULATION="" PREVIOUSNAME="" />
				laboropTime            : rdr.GetNullableDouble(  offset +  4 ), // <TABLE COLUMN-NAME="TIME"            TYPE="NUMBER (12,3)"     NULLABLE="TRUE" DESCRIPTION="" RELATED-TO="" VALIDATE_RULE="" VALIDATE_TEXT="" DEFAULT="" CALCULATION="" PREVIOUSNAME="" />
				laboropRate            : rdr.GetNullableDouble(  offset +  5 ), // <TABLE COLUMN-NAME="RATE"            TYPE="NUMBER (12,2)"     NULLABLE="TRUE" DESCRIPTION="" RELATED-TO="" VALIDATE_RULE=".OR.:1,BLANK,>=:3,0" VALIDATE_TEXT="Rate cannot be blank.,Rate must be >= 0" DEFAULT="=SYS(163)" CALCULATION="" PREVIOUSNAME="" />
				laboropCharge          : rdr.GetNullableDecimal( offset +  6 ), // <TABLE COLUMN-NAME="CHARGE"          TYPE="NUMBER (10,2)"     NULLABLE="FALSE" DESCRIPTION="" RELATED-TO="" VALIDATE_RULE=".OR.:1,=:2,0.00,>=:3,0" VALIDATE_TEXT="Charge cannot be blank.,Charge must be >= 0" DEFAULT="0.00" CALCULATION="" PREVIOUSNAME="" />
				laboropInactive        : rdr.GetNullableBoolean( offset +  7 ), // <TABLE COLUMN-NAME="Inactive"        TYPE="LOGICAL (1)"       NULLABLE="TRUE" DESCRIPTION="" RELATED-TO="" DEFAULT="=.f." CALCULATION="" PREVIOUSNAME="" />
				laboropRowGuid        : rdr.GetGuid ( offset +  8 ), // <TABLE COLUMN-NAME="row_GUID"        TYPE="VARBINARY (16)"    NULLABLE="FALSE" DESCRIPTION="" RELATED-TO="" DEFAULT="" CALCULATION="" PREVIOUSNAME="" />
				laboropRowid           : rdr.GetGuid ( offset +  9 ), // <TABLE COLUMN-NAME="ROWID"           TYPE="VARBINARY (16)"    NULLABLE="FALSE" DESCRIPTION="" RELATED-TO="" DEFAULT="" CALCULATION="" PREVIOUSNAME="" />
				laboropCsguid          : rdr.GetGuid ( offset + 10 ), // <TABLE COLUMN-NAME="CSGUID"          TYPE="VARBINARY (16)"    NULLABLE="FALSE" DESCRIPTION="" RELATED-TO="" DEFAULT="" CALCULATION="" PREVIOUSNAME="" />
				laboropLicno           :          rdr.GetInt32( offset + 11 ), // <TABLE COLUMN-NAME="LICNO"           TYPE="NUMBER (15,0)"     NULLABLE="FALSE" DESCRIPTION="" RELATED-TO="" DEFAULT="" CALCULATION="" PREVIOUSNAME="" />
				categoryCsguid :          rdr.GetGuid ( offset + 12 ), // <TABLE COLUMN-NAME="CSGUID"          TYPE="VARBINARY (16)"    NULLABLE="FALSE"/>
				categoryRowGuid :        rdr.GetGuid ( offset + 13 ), // <TABLE COLUMN-NAME="row_GUID"        TYPE="VARBINARY (16)"    NULLABLE="FALSE"/>
				categoryLicno :           rdr.GetInt32( offset + 14 ), // <TABLE COLUMN-NAME="LICNO"           TYPE="NUMBER (15,0)"     NULLABLE="FALSE"/>
				categoryDescript :        rdr.GetNullableString ( offset + 15 ), // <TABLE COLUMN-NAME="DESCRIPT"        TYPE="TEXT (20)"         NULLABLE="TRUE" DESCRIPTION="" RELATED-TO="" VALIDATE_RULE="Unique,Descript" DEFAULT="" PREVIOUSNAME="" />
				categoryInactive :        rdr.GetNullableBoolean( offset + 16 )  // <TABLE COLUMN-NAME="Inactive"         TYPE="LOGICAL (1)"       NULLABLE="TRUE"/>
			);
		}
	}
}
