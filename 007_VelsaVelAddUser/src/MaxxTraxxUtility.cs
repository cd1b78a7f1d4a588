/*
 * Counts, then repairs, rows in the Status and Schedule tables whose text columns are NULL, empty,
 * or change length when trimmed. Everything runs as one SQL batch against the named database
 * through ExecuteSql. The batch counts first, then trims, and only then replaces NULL or empty
 * values with 'None'. That order makes a value of only spaces end up as 'None'. The counts taken
 * before any change come back as a RepairMaxxTraxxResult.
 */
using System;

using Microsoft.Data.SqlClient;

namespace VelsaVel.AddUser
{
	internal static class MaxxTraxxUtility
	{
		public static RepairMaxxTraxxResult RepairMaxxTraxxStatusValues( ConnectedSqlServerInstance c, string databaseName )
		{
			return c.ExecuteSql( databaseName, delegate( SqlCommand cmd )
			{
				// The name goes inside brackets in USE, so any ] in it is doubled to keep it
				// inside them; for example a]b becomes [a]]b].
				cmd.CommandText = String.Format( @"
USE [{0}];

DECLARE @countBadStatus int
DECLARE @countBadSchedule int

SELECT
	@countBadStatus = COUNT(*)
FROM
	[Status]
WHERE
	(ShortDesc IS NULL) OR
	([Description] IS NULL) OR
	( LEN( ShortDesc ) = 0 ) OR
	( LEN( [Description] ) = 0 ) OR
	( LEN( ShortDesc ) <> LEN( LTRIM(RTRIM( ShortDesc )) ) ) OR
	( LEN( [Description] ) <> LEN( LTRIM(RTRIM( [Description] )) ) );

SELECT
	@countBadSchedule = COUNT(*)
FROM
	[Schedule]
WHERE
	(ShortStatus IS NULL) OR
	([Status]    IS NULL) OR
	( LEN( ShortStatus ) = 0 ) OR
	( LEN( [Status] ) = 0 ) OR
	( LEN( ShortStatus ) <> LEN( LTRIM(RTRIM( ShortStatus )) ) ) OR
	( LEN( [Status] ) <> LEN( LTRIM(RTRIM( [Status] )) ) );

-- TRIM existing values (do this before setting 'None' in case the TRIM results in empty values which can then be replaced with 'None' afterwards):
UPDATE  [Status]
SET
	ShortDesc     = LTRIM(RTRIM(ShortDesc)),
	[Description] = LTRIM(RTRIM([Description]))
WHERE
	LEN( ShortDesc ) <> LEN( LTRIM(RTRIM( ShortDesc )) ) OR
	LEN( [Description] ) <> LEN( LTRIM(RTRIM( [Description] )) );

UPDATE  Schedule
SET
	ShortStatus = LTRIM(RTRIM(ShortStatus)),
	[Status]    = LTRIM(RTRIM([Status]))
WHERE
	LEN( ShortStatus ) <> LEN( LTRIM(RTRIM( ShortStatus )) ) OR
	LEN( [Status] ) <> LEN( LTRIM(RTRIM( [Status] )) );

-- Change NULL and Empty values to 'None':
UPDATE [Status] SET ShortDesc     = 'None' WHERE ShortDesc     IS NULL OR LEN(ShortDesc) = 0
UPDATE [Status] SET [Description] = 'None' WHERE [Description] IS NULL OR LEN([Description]) = 0
UPDATE Schedule SET ShortStatus   = 'None' WHERE ShortStatus   IS NULL OR LEN(ShortStatus) = 0
UPDATE Schedule SET [Status]      = 'None' WHERE [Status]      IS NULL OR LEN([Status]) = 0

SELECT
	@countBadStatus AS BadStatus,
	@countBadSchedule AS BadSchedule;
", databaseName.Replace( "]", "]]" ) );

				using( SqlDataReader reader = cmd.ExecuteReader() )
				{
					// The assignment SELECTs and UPDATEs return no result set, so the first row
					// read is the final SELECT of both counts.
					if( !reader.Read() ) throw new InvalidOperationException( "No rows returned." );

					// Each count is of rows, not columns: a row with two bad columns adds one.
					Int32 c0 = reader.GetInt32( 0 );
					Int32 c1 = reader.GetInt32( 1 );

					return new RepairMaxxTraxxResult( c0, c1 );
				}
			} );
		}
	}

	public readonly struct RepairMaxxTraxxResult
	{
		public int BadStatus { get; }
		public int BadSchedule { get; }

		public RepairMaxxTraxxResult( int badStatus, int badSchedule )
		{
			this.BadStatus = badStatus;
			this.BadSchedule = badSchedule;
		}
	}
}
