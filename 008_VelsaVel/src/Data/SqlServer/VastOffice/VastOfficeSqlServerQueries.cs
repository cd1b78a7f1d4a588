/*
 * Builds repair order SQL from a RepairOrderStatus, supplies the count query for each status, and
 * maps reader rows onto row objects. GetWhereClauses turns the status identifier into a quote
 * filter and a date filter. GetWhereClauseText joins them into AND lines, which the template adds
 * after its fixed filter. The count query returns two result sets, read by the two StatusValues
 * readers in order. The two row classes hold those counts.
 */
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;

using System.Data.SqlClient;

using Sfcd.Utility;

using VelsaVel.Model;


namespace VelsaVel.Data.SqlServer.VastOffice {
	public static class VastOfficeSqlServerQueries {
		/// <summary>
		/// {0} takes the extra filter text, which starts with its own "AND" lines, so it follows
		/// the fixed filter on status 1 or 2 and waiting status other than B. NULLIF maps a zero
		/// year and zero mileage to NULL for the nullable reads.
		/// </summary>
		private const string _GetRepairOrdersSqlFmt =
@"
SELECT
	[ESTMTEHDR].ESTIMATE_NUMBER,
	[ESTMTEHDR].CUSTOMER_NUMBER,
	[ESTMTEHDR].CAR_NUMBER,

	[DATESTAMP],
	BRINGUP_DATE,
	FIRST_NAME,
	LAST_NAME,
	EMAILADDRESS,
	MAKE,
	MODEL,
	NULLIF( CAR_YEAR, 0 ) AS CAR_YEAR,
	LIC_NUMBER,
	LIC_STATE,
	VIN_NUMBER,
	NULLIF( MILEAGE_IN, 0 ) AS MILEAGE_IN,

	[Status],
	[Waiting_Status],
	[Estimate_Status],

	[DAY_AREA_CODE],
	[DAY_THREE],
	[DAY_FOUR],
	[DAY_EXTENSION],

	[NIGHT_AREA_CODE],
	[NIGHT_THREE],
	[NIGHT_FOUR],
	[NIGHT_EXTENSION],

	[OTHER_AREA_CODE],
	[OTHER_THREE],
	[OTHER_FOUR],
	[OTHER_EXTENSION]

FROM
	dbo.[ESTMTEHDR]
	LEFT OUTER JOIN ESTIMATE_INVOICE_LOG ON ESTMTEHDR.ESTIMATE_NUMBER = ESTIMATE_INVOICE_LOG.ESTIMATE_NUMBER
WHERE
	[STATUS] IN ( '1', '2' )
	AND
	Waiting_STATUS <> 'B'
	{0}
";

		private static (string, string) GetWhereClauses( RepairOrderStatus status ) {

			var phoneQuoteWhere = "PHONE_QUOTE = 0 AND QUICK_QUOTE = 0";
			var statusWhere     = status.DatabaseIdentifier switch {
				"Today"         => "( [BRINGUP_DATE] = @today )",                                       //Today
				"Tomorrow"      => "( [DATESTAMP]    = @tomorrow OR [BRINGUP_DATE] = @tomorrow )",     //Tomorrow
				"Yesterday"     => "( [BRINGUP_DATE] = @yesterday )",                                   //Yesterday
				"Week"          => "( [BRINGUP_DATE] >= @lastSunday AND [BRINGUP_DATE] < @nextSunday )",//Week
				"All Estimates" => "",                                                                   //All Estimates
				"All" or _      => "1=1"
			};

			// "All Estimates" drops both filters, so phone and quick quotes are included, matching
			// the second count in the status query.
			if( status.DatabaseIdentifier == "All Estimates" ) {
				phoneQuoteWhere = string.Empty;
				statusWhere     = string.Empty;
			}

			return ( phoneQuoteWhere, statusWhere );
		}
		private static string GetWhereClauseText( RepairOrderStatus status ) {
			var (phoneQuoteWhere, statusWhere) = GetWhereClauses( status );

			// Returning empty leaves {0} blank, and the fixed WHERE still stands on its own.
			if( phoneQuoteWhere.Length == 0 && statusWhere.Length == 0 ) {
				return string.Empty;
			}

			var sb = new StringBuilder();

			// Each non-empty part goes on its own line after a tab-indented "AND". For example,
			// "Today" gives AND, the quote filter, AND, and the BRINGUP_DATE test, each on its own
			// line.
			if( phoneQuoteWhere.Length > 0 ) {
				sb.AppendLine( "	AND" );
				sb.Append( '	' );
				sb.Append( phoneQuoteWhere );
				sb.AppendLine();
			}

			if( statusWhere.Length > 0 ) {
				sb.AppendLine( "	AND" );
				sb.Append( '	' );
				sb.Append( statusWhere );
				sb.AppendLine();
			}

			var result = sb.ToString();
			return result;
		}
		
		public static string GetRepairOrdersSql( RepairOrderStatus status ) {
			var  whereClauseText                = GetWhereClauseText( status );
			    
			return GetRepairOrdersSql( whereClauseText );
		}
		/// <summary>
		/// The text is inserted unchanged, so it must be empty or start with an AND line.
		/// </summary>
		public static string GetRepairOrdersSql( string additionalWHERE ) {
			return _GetRepairOrdersSqlFmt.FmtInv( additionalWHERE );
		}
		
		/// <summary>
		/// Returns two result sets. The first counts each date bucket from GetWhereClauses and
		/// leaves out phone and quick quotes. The second counts every open estimate, quotes
		/// included. The caller reads the first set, then moves the reader to the next result set.
		/// </summary>
		private const string _GetStatusValuesSql =
@"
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
	Waiting_STATUS <> 'B';
";
		
		public static string GetStatusValuesSql() {
			return _GetStatusValuesSql;
		}
		
		/// <summary>
		/// Ordinals 0 to 29 follow the SELECT list. CAR_NUMBER at ordinal 2 is read as a double and
		/// CAR_YEAR as a nullable Int16.
		/// </summary>
		public static RepairOrdersRow ReadRepairOrdersRow( SqlDataReader rdr ) {
			var retr = new RepairOrdersRow(
				 rdr.GetInt32( 0 ),
				 rdr.GetNullableString(  1 ),
				 rdr.GetDouble( 2 ),
				 rdr.GetNullableDateTime(  3 ),
				 rdr.GetNullableDateTime(  4 ),
				 rdr.GetNullableString(  5 ),
				 rdr.GetNullableString(  6 ),
				 rdr.GetNullableString(  7 ),
				 rdr.GetNullableString(  8 ),
				 rdr.GetNullableString(  9 ),
				 rdr.GetNullableInt16(  10 ),
				 rdr.GetNullableString( 11 ),
				 rdr.GetNullableString( 12 ),
				 rdr.GetNullableString( 13 ),
				 rdr.GetNullableInt32(  14 ),
				 rdr.GetNullableString( 15 ),
				 rdr.GetNullableString( 16 ),
				 rdr.GetNullableString( 17 ),
				 rdr.GetNullableString( 18 ),
				 rdr.GetNullableString( 19 ),
				 rdr.GetNullableString( 20 ),
				 rdr.GetNullableString( 21 ),
				 rdr.GetNullableString( 22 ),
				 rdr.GetNullableString( 23 ),
				 rdr.GetNullableString( 24 ),
				 rdr.GetNullableString( 25 ),
				 rdr.GetNullableString( 26 ),
				 rdr.GetNullableString( 27 ),
				 rdr.GetNullableString( 28 ),
				 rdr.GetNullableString( 29 )
			);
			return retr;
		}

		/// <summary>
		/// Reads the single row of the first result set, whose columns are today, tomorrow,
		/// yesterday, week and all.
		/// </summary>
		public static StatusValues_Result_0Row ReadStatusValues_Result_0Row( SqlDataReader rdr ) {
			var retr = new StatusValues_Result_0Row(
				 rdr.GetNullableInt32(  0 ),
				 rdr.GetNullableInt32(  1 ),
				 rdr.GetNullableInt32(  2 ),
				 rdr.GetNullableInt32(  3 ),
				 rdr.GetNullableInt32(  4 )
			);
			return retr;
		}
		/// <summary>
		/// Reads the single row of the second result set, after the reader has moved past the
		/// first.
		/// </summary>
		public static StatusValues_Result_1Row ReadStatusValues_Result_1Row( SqlDataReader rdr ) {
			var retr = new StatusValues_Result_1Row(
				 rdr.GetNullableInt32(  0 )
			);
			return retr;
		}
	}
		
	/// <summary>
	/// Holds the bucket counts from the first result set without allowing changes.
	/// </summary>
	public class StatusValues_Result_0Row {
		public StatusValues_Result_0Row(
			int?  @countToday,
			int?  @countTomorrow,
			int?  @countYesterday,
			int?  @countWeek,
			int?  @countAll
		) {
			this.CountToday = @countToday;
			this.CountTomorrow = @countTomorrow;
			this.CountYesterday = @countYesterday;
			this.CountWeek = @countWeek;
			this.CountAll = @countAll;
		}
		public int? CountToday { get; }
		public int? CountTomorrow { get; }
		public int? CountYesterday { get; }
		public int? CountWeek { get; }
		public int? CountAll { get; }
	}
	
	public class StatusValues_Result_1Row {
		public StatusValues_Result_1Row(
			int?  @countAll
		) {
			this.CountAll = @countAll;
		}
		public int? CountAll { get; }
	}
}
