using Meldanor.Utility;
using System;

namespace VelsaVel.Data.SqlServer.MaxxTraxx;

public static class MaxxTraxxDateTimeUtility
{
	// MaxxTraxx' notion of a date is the number of days since a certain date
	// (this is a type of Clarion date, but I haven't verified that this epoch is Clarion, too)
	private static readonly DateTime _maxxTraxxDateEpoch = new DateTime(1800, 12, 28, 0, 0, 0, DateTimeKind.Local);

	/// The DateTime for a given Clarion date and time, both assumed to be integers.
	/// The time is assumed to be either missing (e.g. 0) or the first second of the hour-minute-second combo.
	/// See
	/// <see href="https://capesoft.atlassian.net/wiki/spaces/CD/pages/3626586/Clarion+TIME">this page</see>
	/// for how Clarion TIME values are parsed.
	public static DateTime? GetDateTimeFromMaxxTraxxDateTime(int? date, int? time)
	{
		// A missing date or time gives no scheduled value, not a date-only one.
		if (!date.HasValue || !time.HasValue) return null;

		// Do not shift the time, based on the Clarion spec for time, which has 100ths of seconds
		// (the first shifting based on base-10 when converting from a value to a string):
		// https://www.capesoft.com/docs/Clarion11/HtmlHelp/showtopic.htm#tiTSCT099201010000000000VALUE
		// (the second shifting, with a base of 100 instead, when converting from the string back to a value):
		// https://www.capesoft.com/docs/Clarion11/ShowTopic_TIMETYPEtimevaluefunction.htm
		int fractionalSeconds = (time.Value - 1) / 100;

		DateTime dateTime = _maxxTraxxDateEpoch;
		// Day 4 maps to 1801-01-01, four days after the epoch.
		dateTime = dateTime.AddDays(date.Value);
		dateTime = dateTime.AddSeconds(fractionalSeconds);

		return dateTime;
	}

	/// Produces a Clarion DATE per
	/// <see href="https://capesoft.atlassian.net/wiki/spaces/CD/pages/3626581/Clarion+DATETIME"/>
	/// to be safe, as the MaxxTraxx epoch is based on a Clarion epoch and epochs might differ.
	public static int ToClarionDate(this DateTime value)
	{
		// Days truncates, so any time of day is dropped and only whole days since the epoch count.
		return (value - _maxxTraxxDateEpoch).Days;
	}

	/// Produces a Clarion TIME per
	/// <see href="https://capesoft.atlassian.net/wiki/spaces/CD/pages/3626586/Clarion+TIME"/>.
	public static int ToClarionTime(this DateTime value)
	{
		// Adds 1 to match the decoding above, which treats 1 as midnight; the result is only
		// whole-second precise.
		return (int)value.TimeOfDay.TotalSeconds + 1;
	}

	public static void GetDateParameterValues(out DateTime today, out DateTime lastMonday, out DateTime nextMonday)
	{
		today = DateTime.Today;

		// The week runs from the most recent Monday up to, but not including, the Monday after.
		lastMonday = today.GetStartOfWeek(DayOfWeek.Monday);
		nextMonday = lastMonday.AddDays(7);
	}
}
