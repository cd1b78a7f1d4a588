using System;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Text;

using Sfcd.Utility;

namespace VelsaVel.Data.Access.WinWorksAutoShop;

/// <summary>
/// Counts orders per status code. Null statuses are excluded, so every row has a status.
/// </summary>
public static class StatusValuesQuery
{
	internal const string SQLOVERRIDE_FILENAME = "Access.WinWorksAutoShop.StatusValuesQuery.sql";

	private const string _GetStatusValues_SQL_FMT_1 = @"
SELECT
	Ord.[Status],
	COUNT(*) AS [Count]
FROM
	(
		SELECT
			[Status]
		FROM
			Orders IN  '' [MS Access;DATABASE={0}]
	) AS Ord
WHERE
	Ord.[Status] IS NOT NULL
GROUP BY
	Ord.[Status]
ORDER BY
	Ord.[Status]";

	//Note: Just a two-space separator between `IN` and the empty single-quoted file value.
	public static string GetStatusValuesSql(string workOrdersFileName)
	{
		// An override file must keep the {0} placeholder and the Status and Count columns.
		return (SqlOverrides.TryGetSqlFile(SQLOVERRIDE_FILENAME) ?? _GetStatusValues_SQL_FMT_1)
			.FmtInv(workOrdersFileName);
	}//end GetStatusValuesSql;

	//Exports a copy of the embedded sql statement into the specified directory:
	internal static void ExportTo(DirectoryInfo outputDir)
	{
		using (FileStream nfs = File2.TruncateOrCreateSequentialWriteFileStream(new FileInfo(Path.Combine(
			outputDir.FullName, StatusValuesQuery.SQLOVERRIDE_FILENAME
		)), FileShare.None, 4096))	
		using (StreamWriter nsw = new StreamWriter(nfs, Encoding2.Utf8NoBom))
		{
			nsw.Write( _GetStatusValues_SQL_FMT_1 );
		}//end using;
	}//end ExportTo;

	/// <summary>
	/// GetInt32 needs the Count column to come back as a 32-bit integer; a different type from an
	/// override query would fail here.
	/// </summary>
	public static StatusValuesRow ReadStatusValuesRowByColumnName(OleDbDataReader rdr)
	{
		if( rdr == null )
		{
			throw new ArgumentNullException(nameof(rdr));
		}

		return new StatusValuesRow(
			status			: rdr.GetString("Status"),
			count			: rdr.GetInt32("Count")
		);
	}//end ReadStatusValuesRowByColumnName;

	public static StatusValuesRow ReadStatusValuesRowByOrdinal(OleDbDataReader rdr, int offset = 0)
	{
		if( rdr == null )
		{
			throw new ArgumentNullException(nameof(rdr));
		}

		return new StatusValuesRow(
			status			: rdr.GetString( offset + 0 ),
			count			: rdr.GetInt32( offset + 1 )
		);
	}//end ReadStatusValuesRowByOrdinal;
}//end class StatusValuesQuery;
