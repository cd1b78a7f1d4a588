/*
 * Holds the display labels and SQL predicate fragments for the Vast status buckets and binds the
 * date parameters they use. The fragments repeat the bucket conditions in StatusValuesQuery, and
 * the parameter names match its SQL, so both must change together.
 */
using Microsoft.Data.SqlClient;
using Sfcd.Utility;
using System;
using System.Data;

namespace VelsaVel.Data.SqlServer.VastOffice;

internal static class VastStatus {
	public const
	string
		Today       = "Today",
		Tomorrow    = "Tomorrow",
		Yesterday   = "Yesterday",
		Week        = "Week",
		All         = "All",
		AllEstimates = "All Estimates",
		
		TodayQuery     = "( [BRINGUP_DATE] = @today )",
		TomorrowQuery  = "( [DATESTAMP]    = @tomorrow OR [BRINGUP_DATE] = @tomorrow )",
		YesterdayQuery = "( [BRINGUP_DATE] = @yesterday )",
		WeekQuery      = "( [BRINGUP_DATE] >= @lastSunday AND [BRINGUP_DATE] < @nextSunday )",
		NoEstimateFilter = "PHONE_QUOTE = 0 AND QUICK_QUOTE = 0";

	public static void AddDateParameters( SqlCommand cmd )
	{
		DateTime today = DateTime.Today;
		DateTime thisSunday = today.GetStartOfWeek( System.DayOfWeek.Sunday );

		cmd.Parameters.Add( "@today"     , SqlDbType.DateTime ).Value = today;
		cmd.Parameters.Add( "@yesterday" , SqlDbType.DateTime ).Value = today.AddDays( -1d );
		cmd.Parameters.Add( "@tomorrow"  , SqlDbType.DateTime ).Value = today.AddDays( +1d );
		cmd.Parameters.Add( "@lastSunday", SqlDbType.DateTime ).Value = thisSunday.AddDays( -7d );
		cmd.Parameters.Add( "@nextSunday", SqlDbType.DateTime ).Value = thisSunday.AddDays( +7d );
	}
}
