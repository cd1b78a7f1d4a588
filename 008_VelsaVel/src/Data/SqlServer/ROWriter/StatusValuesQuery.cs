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
	public static class StatusValuesQuery
	{
		internal const String SQLOVERRIDE_FILENAME = "SqlServer.ROWriter.StatusValuesQuery.sql";

		private const String GetStatusValues_SQL =
		"""

		SELECT
			'ROWip'  AS ROWriterStatus,
			COUNT(*) AS [Count]
		FROM
			dbo.RO AS r
		WHERE
			r.REC_Status = 1
			AND
			r.[STATUS] <> N'V'
			AND
			r.RO_NO IS NOT NULL

		UNION ALL

		SELECT
			'ROVoided' AS ROWriterStatus,
			COUNT(*)   AS [Count]
		FROM
			dbo.RO AS r
		WHERE
			r.REC_Status = 1
			AND
			r.[STATUS] = N'V'
			AND
			r.RO_NO IS NOT NULL

		UNION ALL

		SELECT
			'ROHistorical' AS ROWriterStatus,
			COUNT(*)       AS [Count]
		FROM
			dbo.RO AS r
		WHERE
			r.REC_Status = 0
			AND
			r.RO_NO IS NOT NULL
		UNION ALL

		SELECT
			'EROOpen' AS ROWriterStatus,
			COUNT(*)  AS [Count]
		FROM
			dbo.ERO AS r
		WHERE
			r.REC_Status = 1
			AND
			r.[STATUS] = N'O'
			AND
			r.RO_NO IS NOT NULL

		UNION ALL

		SELECT
			'EROOther' AS ROWriterStatus,
			COUNT(*)   AS [Count]
		FROM
			dbo.ERO AS r
		WHERE
			r.REC_Status = 1
			AND
			r.[STATUS] <> N'O'
			AND
			r.RO_NO IS NOT NULL

		UNION ALL

		SELECT
			'EROHistorical' AS ROWriterStatus,
			COUNT(*)        AS [Count]
		FROM
			dbo.ERO AS r
		WHERE
			r.REC_Status = 0
			AND
			r.RO_NO IS NOT NULL;
		""";

		/// <summary>Gets query-text from the `sql` subdirectory if the file exists, otherwise uses the built-in query-text.</summary>
		public static String GetStatusValuesSql()
		{
			return SqlOverrides.TryGetSqlFile( SQLOVERRIDE_FILENAME ) ?? GetStatusValues_SQL;
		}

		internal static void ExportTo( System.IO.DirectoryInfo outputDir )
		{
			using( var f = Meldanor.Utility.File2.TruncateOrCreateSequentialWriteFileStream( new System.IO.FileInfo( System.IO.Path.Combine( outputDir.FullName, SQLOVERRIDE_FILENAME ) ), System.IO.FileShare.None, writeBufferSize: 4 * 1024 ) )
			using( System.IO.StreamWriter wtr = new System.IO.StreamWriter( f, Meldanor.Utility.Encoding2.Utf8NoBom ) )
			{
				wtr.Write( GetStatusValues_SQL );
			}
		}

		public static StatusValuesRow ReadStatusValuesRowByColumnName( SqlDataReader rdr )
		{
			if( rdr is null ) throw new ArgumentNullException(nameof(rdr));

			return new StatusValuesRow(
				rOWriterStatus: rdr.GetString( "ROWriterStatus" ),
				count         : rdr.GetInt32 ( "Count"          )
			);
		}

		public static StatusValuesRow ReadStatusValuesRowByOrdinal( SqlDataReader rdr, int offset = 0 )
		{
			if( rdr is null ) throw new ArgumentNullException(nameof(rdr));

			return new StatusValuesRow(
				rOWriterStatus :  rdr.GetString( offset + 0 ),
				count          :  rdr.GetInt32 ( offset + 1 )
			);
		}
	}
}
