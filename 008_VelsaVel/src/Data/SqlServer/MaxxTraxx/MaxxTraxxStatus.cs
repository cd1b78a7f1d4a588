/*
 * Turns MaxxTraxx status-count rows into repair-order status entries. A row's numeric key is cast
 * to MaxxTraxxStatusKey, checked with IsDefined, and combined with the trimmed raw status text to
 * build both a description and a configuration identifier. Only TodayOpen entries are marked as
 * the data source default.
 */
using ExhaustiveMatching;
using VelsaVel.Model;
using Meldanor.Utility;
using System;

namespace VelsaVel.Data.SqlServer.MaxxTraxx;

internal static class MaxxTraxxStatusExtensions
{
	/// <summary>
	/// Lists each member explicitly, so an integer cast to the enum that matches none of them
	/// returns false; Create calls this before GetDescription, whose default arm would otherwise
	/// throw.
	/// </summary>
	public static bool IsDefined(this MaxxTraxxStatusKey value)
	{
		switch (value)
		{
			case MaxxTraxxStatusKey.AllTimeOpen:
			case MaxxTraxxStatusKey.TodayOpen:
			case MaxxTraxxStatusKey.TodayAll:
			case MaxxTraxxStatusKey.WeekOpen:
			case MaxxTraxxStatusKey.WeekAll:
			case MaxxTraxxStatusKey.ByStatusAll:
			case MaxxTraxxStatusKey.ByStatusOpen:
				return true;
			default:
				return false;
		}
	}

	/// <summary>
	/// Only the two ByStatus keys use rawStatus: null or whitespace gives "Any + Unspecified" or
	/// "Open + Unspecified", otherwise the text goes through ToTitleCase2 and is appended; the
	/// other keys map to fixed resource strings.
	/// </summary>
	public static string GetDescription(this MaxxTraxxStatusKey key, string? rawStatus)
	{
		return key switch
		{
			MaxxTraxxStatusKey.AllTimeOpen => DataResources.Data_MaxxTraxx_AllTimeOpen,
			MaxxTraxxStatusKey.TodayOpen => DataResources.Data_MaxxTraxx_TodayOpen,
			MaxxTraxxStatusKey.TodayAll => DataResources.Data_MaxxTraxx_TodayAll,
			MaxxTraxxStatusKey.WeekOpen => DataResources.Data_MaxxTraxx_WeekOpen,
			MaxxTraxxStatusKey.WeekAll => DataResources.Data_MaxxTraxx_WeekAll,
			MaxxTraxxStatusKey.ByStatusAll => string.IsNullOrWhiteSpace(rawStatus) ? "Any + Unspecified" : "Any + " + rawStatus.ToTitleCase2(),
			MaxxTraxxStatusKey.ByStatusOpen => string.IsNullOrWhiteSpace(rawStatus) ? "Open + Unspecified" : "Open + " + rawStatus.ToTitleCase2(),
			_ => throw ExhaustiveMatch.Failed(key),
		};
	}
}

internal class MaxxTraxxStatus : RepairOrderStatus
{
	private MaxxTraxxStatus(MaxxTraxxStatusKey key, string databaseIdentifier, string description, int count, string configIdentifier, bool isDataSourceDefault)
		: base(databaseIdentifier, description, count, configIdentifier, isDataSourceDefault)
	{
		StatusKey = key;
	}

	public static RepairOrderStatus Create(StatusValuesRow row)
	{
		if (row is null) throw new ArgumentNullException(nameof(row));

		// The stored integer is cast without a check; the overload below rejects values outside
		// the enum.
		return Create((MaxxTraxxStatusKey)row.StatusKey, row.Status, row.Count);
	}

	public static RepairOrderStatus Create(MaxxTraxxStatusKey key, string? rawStatus, int count)
	{
		if (!key.IsDefined()) throw new ArgumentOutOfRangeException(nameof(rawStatus), key, $"Value is not a member of {nameof(MaxxTraxxStatusKey)}.");
		if (rawStatus is null) throw new ArgumentNullException(nameof(rawStatus));
		// Zero and above are counts, -1 is let through as a special value, and anything lower
		// throws.
		if (count < -1) throw new ArgumentOutOfRangeException(nameof(count), count, "Value must be 0 or greater (or the special value of -1).");

		rawStatus = rawStatus.Trim();

		string description = key.GetDescription(rawStatus);
		// The key name and trimmed status are joined with a space, for example ByStatusOpen and
		// "Waiting" give "ByStatusOpen Waiting".
		string configIdentifier = StringJoiner.JoinPresent(' ', key.ToString(), rawStatus);

		// one and only one per data source config must have a true value for isDataSourceDefault
		bool isDataSourceDefault = key == MaxxTraxxStatusKey.TodayOpen;

		return new MaxxTraxxStatus(key, rawStatus, description, count, configIdentifier, isDataSourceDefault);
	}

	public MaxxTraxxStatusKey StatusKey { get; }

	public string RawStatus => DatabaseIdentifier;
}
