/*
 * Provides the SQL for the Vast status counters, lets a file on disk replace it, exports the
 * built-in text, and maps its two result sets into row objects. The first result set counts
 * estimates for the today, tomorrow, yesterday and week buckets plus a total. It keeps only rows
 * with STATUS '1' or '2', Waiting_STATUS not 'B', and both quote flags zero. The second counts
 * rows under the same status filter but without the quote flags. The date parameter names match
 * those bound by VastStatus.AddDateParameters.
 */
using Sfcd.Utility;
using System;
using System.IO;
using Microsoft.Data.SqlClient;
using Microsoft.Data.SqlClient.Server;

namespace VelsaVel.Data.SqlServer.VastOffice;

public static class StatusValuesQuery
{

	#region Public API

	/// <summary>
	/// The same file name is used both to look up an override and to export one, so an exported
	/// file can be edited and then picked up.
	/// </summary>
	internal const string SQLOVERRIDE_FILENAME = "SqlServer.VastOffice.StatusValuesQuery.sql";

	const string SQL = @"
SELECT
	COUNT( CASE WHEN ( [BRINGUP_DATE] = @today                                        ) THEN 1 ELSE NULL END ) AS [CountToday],
	COUNT( CASE WHEN ( [DATESTAMP]    = @tomorrow OR [BRINGUP_DATE] = @tomorrow       ) THEN 1 ELSE NULL END ) AS [CountTomorrow],
	COUNT( CASE WHEN ( [BRINGUP_DATE] = @yesterday                                    ) THEN 1 ELSE NULL END ) AS [CountYesterday],
	COUNT( CASE WHEN ( [BRINGUP_DATE] >= @lastSunday AND [BRINGUP_DATE] < @nextSunday ) THEN 1 ELSE NULL END ) AS [CountWeek],
	COUNT( * ) AS [CountAll]
FROM
	dbo.ESTMTEHDR
WHERE
	PHONE_QUOTE = 0
	AND
	QUICK_QUOTE = 0
	AND
	[STATUS] IN ( '1', '2' )
	AND
	Waiting_STATUS <> 'B';

SELECT
	COUNT(*) AS [CountAll]
FROM
	dbo.ESTMTEHDR
WHERE
	[STATUS] IN ( '1', '2' )
	AND
	Waiting_STATUS <> 'B';";

	public static String GetStatusValuesSql()
	{
		// A non-null result from the override file always wins over the built-in SQL.
		return SqlOverrides.TryGetSqlFile( SQLOVERRIDE_FILENAME ) ?? SQL;
	}

	#endregion

	#region Internal API

	internal static void ExportTo( DirectoryInfo outputDir )
	{
		// Writes the built-in SQL, not any override, as UTF-8 without a BOM. Any existing file is
		// truncated first.
		using( FileStream fs = File2.TruncateOrCreateSequentialWriteFileStream( file: new FileInfo( Path.Combine( outputDir.FullName, SQLOVERRIDE_FILENAME ) ), share: FileShare.None, bufferSize: 4096 ) )
		using( StreamWriter sw = new StreamWriter( fs, Encoding2.Utf8NoBom ) )
		{
			sw.Write( SQL );
		}
	}

	#endregion

	#region StatusValuesQuery_0_Row

	/// <summary>
	/// Reads by column name, so the column order in the SQL does not matter here.
	/// </summary>
	public static StatusValues_0_Row ReadStatusValues_0_RowByColumnName( SqlDataReader rdr )
	{
		if( rdr is null ) throw new ArgumentNullException(nameof(rdr));

		return new StatusValues_0_Row( countToday: rdr.GetNullableInt32( "CountToday" )
			, countTomorrow: rdr.GetNullableInt32( "CountTomorrow" ), countYesterday: rdr.GetNullableInt32( "CountYesterday" )
			, countWeek: rdr.GetNullableInt32( "CountWeek" ), countAll: rdr.GetNullableInt32( "CountAll" ) );
	}

	/// <summary>
	/// Reads by position from offset. With offset 2, CountToday is read at ordinal 2 and CountAll
	/// at 6, so the order of the SELECT list must stay as written.
	/// </summary>
	public static StatusValues_0_Row ReadStatusValues_0_RowByOrdinal( SqlDataReader rdr, Int32 offset = 0 )
	{
		if( rdr is null ) throw new ArgumentNullException(nameof(rdr));

		return new StatusValues_0_Row( countToday: rdr.GetNullableInt32( offset + 0 ), countTomorrow: rdr.GetNullableInt32( offset + 1 )
			, countYesterday: rdr.GetNullableInt32( offset + 2 ), countWeek: rdr.GetNullableInt32( offset + 3 ), countAll: rdr.GetNullableInt32( offset + 4 ) );
	}
	#endregion

	#region StatusValuesQuery_1_Row

	/// <summary>
	/// Maps the second result set, whose only column is CountAll.
	/// </summary>
	public static StatusValues_1_Row ReadStatusValues_1_RowByColumnName( SqlDataReader rdr )
	{
		if( rdr is null ) throw new ArgumentNullException(nameof(rdr));

		return new StatusValues_1_Row( countAll: rdr.GetNullableInt32( "CountAll" ) );
	}

	public static StatusValues_1_Row ReadStatusValues_1_RowByOrdinal( SqlDataReader rdr, Int32 offset = 0 )
	{
		if( rdr is null ) throw new ArgumentNullException(nameof(rdr));

		return new StatusValues_1_Row( countAll: rdr.GetNullableInt32( offset + 0 ) );
	}
	#endregion
}

/// <summary>
/// An immutable holder for the five counts of the first result set. A null stays null.
/// </summary>
public class StatusValues_0_Row
{
	public StatusValues_0_Row( Int32? countToday, Int32? countTomorrow, Int32? countYesterday, Int32? countWeek, Int32? countAll )
	{
		CountToday = countToday;
		CountTomorrow = countTomorrow;
		CountYesterday = countYesterday;
		CountWeek = countWeek;
		CountAll = countAll;
	}

	public Int32? CountToday { get; }

	public Int32? CountTomorrow { get; }

	public Int32? CountYesterday { get; }

	public Int32? CountWeek { get; }

	public Int32? CountAll { get; }
}

public class StatusValues_1_Row
{
	public StatusValues_1_Row( Int32? countAll ) => CountAll = countAll;

	public Int32? CountAll { get; }
}
