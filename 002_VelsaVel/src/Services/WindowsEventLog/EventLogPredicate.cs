using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace VelsaVel.Services.WindowsEventLog;

/// <summary>
/// Filter for classic event-log entries: an optional case-insensitive source set, then optional
/// substrings searched first in the message and then in the binary data.
/// </summary>
public class EventLogPredicate
{
	/// <summary>
	/// The dedicated log has no substrings, so every entry in it matches.
	/// </summary>
	public static IReadOnlyList<EventLogPredicate> KnownPredicates { get; } = new[]
	{
		new EventLogPredicate(
			eventLogName: "Application",
			sources: null,
			substrings: new[] { "DALREVO Connector", "VelsaVel", "CydeVex", "VelsaVel" }
		),
		new EventLogPredicate(
			eventLogName: "System",
			sources: null,
			substrings: new[] { "DALREVO Connector", "VelsaVel", "CydeVex", "VelsaVel" }
		),
		new EventLogPredicate(
			eventLogName: "DALREVO Connector",
			sources: null,
			substrings: null
		),
	};

	public EventLogPredicate(string eventLogName, ICollection<string>? sources, IReadOnlyList<string>? substrings)
	{
		if (string.IsNullOrWhiteSpace(eventLogName))
		{
			throw new ArgumentNullException(nameof(eventLogName));
		}

		// A null or empty list becomes null, which means no restriction.
		HashSet<string>? sourceSet = null;
		if (sources is not null && sources.Count > 0)
		{
			sourceSet = new(sources, StringComparer.OrdinalIgnoreCase);
		}

		string[]? substringArray = null;
		if (substrings is not null && substrings.Count > 0)
		{
			substringArray = substrings.ToArray();
		}

		EventLogName = eventLogName;
		Sources = sourceSet;
		Substrings = substringArray;
	}

	public string EventLogName { get; }
	internal HashSet<string>? Sources { get; }
	public IReadOnlyList<string>? Substrings { get; }

	public bool Match(System.Diagnostics.EventLogEntry entry)
	{
		if (entry == null)
		{
			throw new ArgumentNullException(nameof(entry));
		}

		// Sources are compared ignoring case.
		if (Sources is not null && !Sources.Contains(entry.Source))
		{
			return false;
		}

		// Any single substring is enough for a match, and case is ignored.
		if (Substrings is not null)
		{
			// First try string search of message...
			foreach (var substring in Substrings)
			{
				if (entry.Message.IndexOf(substring, comparisonType: StringComparison.OrdinalIgnoreCase) > -1)
				{
					return true;
				}
			}

			var dataBytes = entry.Data;
			// Binary data is decoded as UTF-8 only so it can be searched. Empty data skips this
			// step.
			if (dataBytes.Length > 0)
			{
				try
				{
					// Next try string search of binary data...
					var data = Encoding.UTF8.GetString(dataBytes);
					foreach (var substring in Substrings)
					{
						if (data.IndexOf(substring, comparisonType: StringComparison.OrdinalIgnoreCase) > -1)
						{
							return true;
						}
					}
				}
				catch (DecoderFallbackException)
				{
					// This exception can be ignored here. If the data isn't UTF8-encoded, obviously it's not being matched by this predicate.
				}
				catch (ArgumentException)
				{
					// Undecodable data is not matched by this predicate either.
				}
			}

			// If none of the substrings are found, then this event doesn't match.
			return false;
		}

		// All other conditions match the entry, so this is a successful match.
		return true;
	}
}
