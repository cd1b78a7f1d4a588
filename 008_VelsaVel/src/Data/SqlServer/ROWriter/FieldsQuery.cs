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
	public static class FieldsQuery
	{
		internal const String SQLOVERRIDE_FILENAME = "SqlServer.ROWriter.FieldsQuery.sql";

		private const String GetFields_SQL =
		"""

		DECLARE @licNo int;

		DECLARE @sys2CountAll    int = ( SELECT COUNT(*) FROM dbo.System2 );
		DECLARE @sys2CountLicNo0 int = ( SELECT COUNT(*) FROM dbo.System2 AS s2 WHERE s2.LICNO = 0 );
		DECLARE @sys2CountLicNoN int = ( SELECT COUNT(*) FROM dbo.System2 AS s2 WHERE s2.LICNO > 0 );

		IF( @sys2CountAll <> ( @sys2CountLicNo0 + @sys2CountLicNoN ) ) THROW 51001, 'Fatal-error: Failed COUNT() sanity check.', 1;

		IF( @sys2CountLicNoN = 1 )
		BEGIN

			SET @licNo = (
				SELECT
					TOP 1
					s2.LICNO
				FROM
					dbo.System2 AS s2
				WHERE
					s2.LICNO > 0
				ORDER BY
					s2.LICNO DESC
			);

		END;
		ELSE
		BEGIN;


			THROW 51002, 'Fatal-error: The `dbo.System2` table in the ROWriter database does not contain a single row with a valid (nonzero) LICNO value.', 1;

		END;

		DECLARE @phoneFieldsCSGuid uniqueidentifier;
		DECLARE @otherFieldsCSGuid uniqueidentifier;

		DECLARE @phoneFieldsCountMatchLicNo int = ( SELECT COUNT(*) FROM dbo.PhoneFields AS p WHERE p.LICNO = @licNo );
		DECLARE @otherFieldsCountMatchLicNo int = ( SELECT COUNT(*) FROM dbo.Fields      AS f WHERE f.LICNO = @licNo );

		IF( @phoneFieldsCountMatchLicNo = 0 )
		BEGIN;

			DECLARE @msg_51002 nvarchar(512) = CONCAT( N'Fatal-error: The ROWriter DB `dbo.PhoneFields` table does not contain any row with the current LICNO value matching dbo.System2.LICNO (', @licNo, N').' );
			THROW 51002, @msg_51002, 1;

		END;
		ELSE IF( @phoneFieldsCountMatchLicNo = 1 )
		BEGIN;

			SET @phoneFieldsCSGuid = ( SELECT TOP 1 p.CSGUID FROM dbo.PhoneFields AS p WHERE p.LICNO = @licNo );

		END
		ELSE IF( @phoneFieldsCountMatchLicNo > 1 )
		BEGIN;

			SET @phoneFieldsCSGuid = (

				SELECT
					TOP 1
					q.CSGUID
				FROM
					(
						SELECT
							( CASE WHEN p.PHONE1              IS NOT NULL AND LEN( p.PHONE1              ) > 0 THEN 1 ELSE 0 END ) +
							( CASE WHEN p.PHONE2              IS NOT NULL AND LEN( p.PHONE2              ) > 0 THEN 1 ELSE 0 END ) +
							( CASE WHEN p.PHONE3              IS NOT NULL AND LEN( p.PHONE3              ) > 0 THEN 1 ELSE 0 END ) +
							( CASE WHEN p.PHONE4              IS NOT NULL AND LEN( p.PHONE4              ) > 0 THEN 1 ELSE 0 END ) +
							( CASE WHEN p.PHONE5              IS NOT NULL AND LEN( p.PHONE5              ) > 0 THEN 1 ELSE 0 END ) +
							( CASE WHEN p.PHONE6              IS NOT NULL AND LEN( p.PHONE6              ) > 0 THEN 1 ELSE 0 END ) +
							( CASE WHEN p.EMAIL1              IS NOT NULL AND LEN( p.EMAIL1              ) > 0 THEN 1 ELSE 0 END ) +
							( CASE WHEN p.EMAIL2              IS NOT NULL AND LEN( p.EMAIL2              ) > 0 THEN 1 ELSE 0 END ) +
							( CASE WHEN p.EMAIL3              IS NOT NULL AND LEN( p.EMAIL3              ) > 0 THEN 1 ELSE 0 END ) +
							( CASE WHEN p.MemberIdLabel       IS NOT NULL AND LEN( p.MemberIdLabel       ) > 0 THEN 1 ELSE 0 END ) +
							( CASE WHEN p.MemberIdSuffixLabel IS NOT NULL AND LEN( p.MemberIdSuffixLabel ) > 0 THEN 1 ELSE 0 END ) +
							( CASE WHEN p.ClubCodeLabel       IS NOT NULL AND LEN( p.ClubCodeLabel       ) > 0 THEN 1 ELSE 0 END ) AS CountFieldsWithValues,
							p.CSGUID,
							p.LICNO

						FROM
							dbo.PhoneFields AS p
						WHERE
							p.LICNO = @licNo
					) AS q
				ORDER BY
					q.CountFieldsWithValues DESC,
					q.CSGUID
			);

		END;
		IF( @otherFieldsCountMatchLicNo = 0 )
		BEGIN

			DECLARE @msg_51003 nvarchar(512) = CONCAT( N'Fatal-error: The ROWriter DB `dbo.Fields` table does not contain any row with the current LICNO value matching dbo.System2.LICNO (', @licNo, N').' );
			THROW 51003, @msg_51003, 1;

		END;
		ELSE IF( @otherFieldsCountMatchLicNo = 1 )
		BEGIN

			SET @otherFieldsCSGuid = ( SELECT TOP 1 f.CSGUID FROM dbo.Fields AS f WHERE f.LICNO = @licNo );

		END
		ELSE IF( @otherFieldsCountMatchLicNo > 1 )
		BEGIN;

			SET @otherFieldsCSGuid = (

				SELECT
					TOP 1
					q.CSGUID
				FROM
					(
						SELECT
							( CASE WHEN f.VEHICLE         IS NOT NULL AND LEN( f.VEHICLE         ) > 0 THEN 1 ELSE 0 END ) +
							( CASE WHEN f."YEAR"          IS NOT NULL AND LEN( f."YEAR"          ) > 0 THEN 1 ELSE 0 END ) +
							( CASE WHEN f.MAKE            IS NOT NULL AND LEN( f.MAKE            ) > 0 THEN 1 ELSE 0 END ) +
							( CASE WHEN f.MODEL           IS NOT NULL AND LEN( f.MODEL           ) > 0 THEN 1 ELSE 0 END ) +
							( CASE WHEN f.LICENSE         IS NOT NULL AND LEN( f.LICENSE         ) > 0 THEN 1 ELSE 0 END ) +
							( CASE WHEN f.VIN             IS NOT NULL AND LEN( f.VIN             ) > 0 THEN 1 ELSE 0 END ) +
							( CASE WHEN f.ENGINE          IS NOT NULL AND LEN( f.ENGINE          ) > 0 THEN 1 ELSE 0 END ) +
							( CASE WHEN f.TRANS           IS NOT NULL AND LEN( f.TRANS           ) > 0 THEN 1 ELSE 0 END ) +
							( CASE WHEN f.MILEAGE         IS NOT NULL AND LEN( f.MILEAGE         ) > 0 THEN 1 ELSE 0 END ) +
							( CASE WHEN f.INSPECTION      IS NOT NULL AND LEN( f.INSPECTION      ) > 0 THEN 1 ELSE 0 END ) +
							( CASE WHEN f.SUMMARYBREAKOUT IS NOT NULL AND LEN( f.SUMMARYBREAKOUT ) > 0 THEN 1 ELSE 0 END ) AS CountFieldsWithValues,
							f.CSGUID,
							f.LICNO

						FROM
							dbo.Fields AS f
						WHERE
							f.LICNO = @licNo
					) AS q
				ORDER BY
					q.CountFieldsWithValues DESC,
					q.CSGUID
			);

		END;


		SELECT
			TOP 1

			ISNULL( p.PHONE1, N'' ) AS PHONE1,
			ISNULL( p.PHONE2, N'' ) AS PHONE2,
			ISNULL( p.PHONE3, N'' ) AS PHONE3,
			ISNULL( p.PHONE4, N'' ) AS PHONE4,
			ISNULL( p.PHONE5, N'' ) AS PHONE5,
			ISNULL( p.PHONE6, N'' ) AS PHONE6,
			ISNULL( p.EMAIL1, N'' ) AS EMAIL1,
			ISNULL( p.EMAIL2, N'' ) AS EMAIL2,
			ISNULL( p.EMAIL3, N'' ) AS EMAIL3

		FROM
			dbo.PhoneFields AS p
		WHERE
			p.LICNO = @licNo
			AND
			p.CSGUID = @phoneFieldsCSGuid;

		SELECT
			TOP 1
			ISNULL( f.BOXFER         , N'' ) AS BOXFER,
			ISNULL( f.VEHICLE        , N'' ) AS VEHICLE,
			ISNULL( f.[YEAR]         , N'' ) AS [YEAR],
			ISNULL( f.MAKE           , N'' ) AS MAKE,
			ISNULL( f.MODEL          , N'' ) AS MODEL,
			ISNULL( f.LICENSE        , N'' ) AS LICENSE,
			ISNULL( f.VIN            , N'' ) AS VIN,
			ISNULL( f.ENGINE         , N'' ) AS ENGINE,
			ISNULL( f.TRANS          , N'' ) AS TRANS,
			ISNULL( f.MILEAGE        , N'' ) AS MILEAGE,
			ISNULL( f.INSPECTION     , N'' ) AS INSPECTION,
			ISNULL( f.SUMMARYBREAKOUT, N'' ) AS SUMMARYBREAKOUT

		FROM
			dbo.Fields AS f
		WHERE
			f.LICNO = @licNo
			AND
			f.CSGUID = @otherFieldsCSGuid;
		SELECT
			TOP 1

			ISNULL( s2.ASK_MILEAGEOPEN , 0   ) AS ASK_MILEAGEOPEN,
			ISNULL( s2.ASK_MILEAGECLOSE, 0   ) AS ASK_MILEAGECLOSE,
			ISNULL( s2.OptionsString   , N'' ) AS OptionsString
		FROM
			dbo.System2 AS s2
		WHERE

			s2.LICNO = @licNo;
		""";

		/// <summary>Gets query-text from the `sql` subdirectory if the file exists, otherwise uses the built-in query-text.</summary>
		public static String GetFieldsSql()
		{
			return SqlOverrides.TryGetSqlFile( SQLOVERRIDE_FILENAME ) ?? GetFields_SQL;
		}

		internal static void ExportTo( System.IO.DirectoryInfo outputDir )
		{
			using( var f = Meldanor.Utility.File2.TruncateOrCreateSequentialWriteFileStream( new System.IO.FileInfo( System.IO.Path.Combine( outputDir.FullName, SQLOVERRIDE_FILENAME ) ), System.IO.FileShare.None, writeBufferSize: 4 * 1024 ) )
			using( System.IO.StreamWriter wtr = new System.IO.StreamWriter( f, Meldanor.Utility.Encoding2.Utf8NoBom ) )
			{
				wtr.Write( GetFields_SQL );
			}
		}

		public static PhoneFields ReadPhoneFieldsByColumnName( SqlDataReader rdr )
		{
			if( rdr is null ) throw new ArgumentNullException(nameof(rdr));

			return new PhoneFields(
				phone1: rdr.GetString( "PHONE1" ),
				phone2: rdr.GetString( "PHONE2" ),
				phone3: rdr.GetString( "PHONE3" ),
				phone4: rdr.GetString( "PHONE4" ),
				phone5: rdr.GetString( "PHONE5" ),
				phone6: rdr.GetString( "PHONE6" ),
				email1: rdr.GetString( "EMAIL1" ),
				email2: rdr.GetString( "EMAIL2" ),
				email3: rdr.GetString( "EMAIL3" )
			);
		}

		public static PhoneFields ReadPhoneFieldsByOrdinal( SqlDataReader rdr, int offset = 0 )
		{
			if( rdr is null ) throw new ArgumentNullException(nameof(rdr));

			return new PhoneFields(
				phone1: rdr.GetString( offset +  0 ), // <TABLE COLUMN-NAME="PHONE1"                 TYPE="TEXT (7)"          NULLABLE="FALSE" DESCRIPTION="" RELATED-TO="" DEFAULT="" PREVIOUSNAME="" />
				phone2: rdr.GetString( offset +  1 ), // <TABLE COLUMN-NAME="PHONE2"                 TYPE="TEXT (7)"          NULLABLE="FALSE" DESCRIPTION="" RELATED-TO="" DEFAULT="" PREVIOUSNAME="" />
				phone3: rdr.GetString( offset +  2 ), // <TABLE COLUMN-NAME="PHONE3"                 TYPE="TEXT (7)"          NULLABLE="FALSE" DESCRIPTION="" RELATED-TO="" DEFAULT="" PREVIOUSNAME="" />
				phone4: rdr.GetString( offset +  3 ), // <TABLE COLUMN-NAME="PHONE4"                 TYPE="TEXT (7)"          NULLABLE="FALSE" DESCRIPTION="" RELATED-TO="" DEFAULT="" PREVIOUSNAME="" />
				phone5: rdr.GetString( offset +  4 ), // <TABLE COLUMN-NAME="PHONE5"                 TYPE="TEXT (7)"          NULLABLE="FALSE" DESCRIPTION="" RELATED-TO="" DEFAULT="" PREVIOUSNAME="" />
				phone6: rdr.GetString( offset +  5 ), // <TABLE COLUMN-NAME="PHONE6"                 TYPE="TEXT (7)"          NULLABLE="FALSE" DESCRIPTION="" RELATED-TO="" DEFAULT="" PREVIOUSNAME="" />
				email1: rdr.GetString( offset +  6 ), // <TABLE COLUMN-NAME="EMAIL1"                 TYPE="TEXT (7)"          NULLABLE="FALSE" DESCRIPTION="" RELATED-TO="" DEFAULT="" PREVIOUSNAME="" />
				email2: rdr.GetString( offset +  7 ), // <TABLE COLUMN-NAME="EMAIL2"                 TYPE="TEXT (7)"          NULLABLE="FALSE" DESCRIPTION="" RELATED-TO="" DEFAULT="" PREVIOUSNAME="" />
				email3: rdr.GetString( offset +  8 )  // <TABLE COLUMN-NAME="EMAIL3"                 TYPE="TEXT (7)"          NULLABLE="FALSE" DESCRIPTION="" RELATED-TO="" DEFAULT="" PREVIOUSNAME="" />
			);
		}

		public static EntityFields ReadEntityFieldsByColumnName( SqlDataReader rdr )
		{
			if( rdr is null ) throw new ArgumentNullException(nameof(rdr));

			return new EntityFields(
				boxfer         : rdr.GetBoolean( "BOXFER"          ),
				vehicle        : rdr.GetString ( "VEHICLE"         ),
				year           : rdr.GetString ( "YEAR"            ),
				make           : rdr.GetString ( "MAKE"            ),
				model          : rdr.GetString ( "MODEL"           ),
				license        : rdr.GetString ( "LICENSE"         ),
				vin            : rdr.GetString ( "VIN"             ),
				engine         : rdr.GetString ( "ENGINE"          ),
				trans          : rdr.GetString ( "TRANS"           ),
				mileage        : rdr.GetString ( "MILEAGE"         ),
				inspection     : rdr.GetString ( "INSPECTION"      ),
				summarybreakout: rdr.GetString ( "SUMMARYBREAKOUT" )
			);
		}

		public static EntityFields ReadEntityFieldsByOrdinal( SqlDataReader rdr, int offset = 0 )
		{
			if( rdr is null ) throw new ArgumentNullException(nameof(rdr));

			return new EntityFields(
				boxfer         : rdr.GetBoolean( offset +  0 ), // <TABLE COLUMN-NAME="BOXFER"          TYPE="NUMBER (1,0)"      NULLABLE="FALSE" DESCRIPTION="" RELATED-TO="" DEFAULT="" CALCULATION="" PREVIOUSNAME="" />
				vehicle        : rdr.GetString ( offset +  1 ), // <TABLE COLUMN-NAME="VEHICLE"         TYPE="TEXT (2)"          NULLABLE="FALSE" DESCRIPTION="" RELATED-TO="" VALIDATE_RULE="" VALIDATE_TEXT="" DEFAULT="" CALCULATION="" PREVIOUSNAME="" />
				year           : rdr.GetString ( offset +  2 ), // <TABLE COLUMN-NAME="YEAR"            TYPE="TEXT (4)"          NULLABLE="FALSE" DESCRIPTION="" RELATED-TO="" VALIDATE_RULE="" VALIDATE_TEXT="" DEFAULT="" CALCULATION="" PREVIOUSNAME="" />
				make           : rdr.GetString ( offset +  3 ), // <TABLE COLUMN-NAME="MAKE"            TYPE="TEXT (15)"         NULLABLE="FALSE" DESCRIPTION="" RELATED-TO="" VALIDATE_RULE="" VALIDATE_TEXT="" DEFAULT="" CALCULATION="" PREVIOUSNAME="" />
				model          : rdr.GetString ( offset +  4 ), // <TABLE COLUMN-NAME="MODEL"           TYPE="TEXT (15)"         NULLABLE="FALSE" DESCRIPTION="" RELATED-TO="" VALIDATE_RULE="" VALIDATE_TEXT="" DEFAULT="" CALCULATION="" PREVIOUSNAME="" />
				license        : rdr.GetString ( offset +  5 ), // <TABLE COLUMN-NAME="LICENSE"         TYPE="TEXT (10)"         NULLABLE="FALSE" DESCRIPTION="" RELATED-TO="" VALIDATE_RULE="" VALIDATE_TEXT="" DEFAULT="" CALCULATION="" PREVIOUSNAME="" />
				vin            : rdr.GetString ( offset +  6 ), // <TABLE COLUMN-NAME="VIN"             TYPE="TEXT (17)"         NULLABLE="FALSE" DESCRIPTION="" RELATED-TO="" DEFAULT="" CALCULATION="" PREVIOUSNAME="" />
				engine         : rdr.GetString ( offset +  7 ), // <TABLE COLUMN-NAME="ENGINE"          TYPE="TEXT (45)"         NULLABLE="FALSE" DESCRIPTION="" RELATED-TO="" DEFAULT="" CALCULATION="" PREVIOUSNAME="" />
				trans          : rdr.GetString ( offset +  8 ), // <TABLE COLUMN-NAME="TRANS"           TYPE="TEXT (30)"         NULLABLE="FALSE" DESCRIPTION="" RELATED-TO="" DEFAULT="" CALCULATION="" PREVIOUSNAME="" />
				mileage        : rdr.GetString ( offset +  9 ), // <TABLE COLUMN-NAME="MILEAGE"         TYPE="TEXT (20)"         NULLABLE="FALSE" DESCRIPTION="" RELATED-TO="" VALIDATE_RULE="" VALIDATE_TEXT="" DEFAULT="" CALCULATION="" PREVIOUSNAME="" />
				inspection     : rdr.GetString ( offset + 10 ), // <TABLE COLUMN-NAME="INSPECTION"      TYPE="MEMO (10)"         NULLABLE="FALSE" DESCRIPTION="" RELATED-TO="" DEFAULT="" CALCULATION="" PREVIOUSNAME="" />
				summarybreakout: rdr.GetString ( offset + 11 )  // <TABLE COLUMN-NAME="SUMMARYBREAKOUT" TYPE="MEMO (10)"         NULLABLE="FALSE" DESCRIPTION="" RELATED-TO="" DEFAULT="" CALCULATION="" PREVIOUSNAME="" />
			);
		}

		public static S2Options ReadS2OptionsByColumnName( SqlDataReader rdr )
		{
			if( rdr is null ) throw new ArgumentNullException(nameof(rdr));

			return new S2Options(
				askMileageopen : rdr.GetBoolean( "ASK_MILEAGEOPEN"  ),
				askMileageclose: rdr.GetBoolean( "ASK_MILEAGECLOSE" ),
				optionsString   : rdr.GetString ( "OptionsString"    )
			);
		}

		public static S2Options ReadS2OptionsByOrdinal( SqlDataReader rdr, int offset = 0 )
		{
			if( rdr is null ) throw new ArgumentNullException(nameof(rdr));

			return new S2Options(
				askMileageopen : rdr.GetBoolean( offset + 0 ), // <TABLE COLUMN-NAME="ASK_MILEAGEOPEN"     TYPE="NUMBER (1,0)"      NULLABLE="FALSE" DESCRIPTION="" RELATED-TO="" DEFAULT=""  PREVIOUSNAME="" />
				askMileageclose: rdr.GetBoolean( offset + 1 ), // <TABLE COLUMN-NAME="ASK_MILEAGECLOSE"    TYPE="NUMBER (1,0)"      NULLABLE="FALSE" DESCRIPTION="" RELATED-TO="" DEFAULT=""  PREVIOUSNAME="" />
				optionsString   : rdr.GetString ( offset + 2 )  // <TABLE COLUMN-NAME="OptionsString"       TYPE="TEXT (255)"        NULLABLE="FALSE" DESCRIPTION="" RELATED-TO="" DEFAULT=""  PREVIOUSNAME="" />
			);
		}
	}
}
