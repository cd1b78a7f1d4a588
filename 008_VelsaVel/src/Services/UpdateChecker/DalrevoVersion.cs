/*
 * Holds one parsed entry of the versions file and precomputes its trimmed notes, build date and a
 * one-line summary.
 */
using System;
using System.Globalization;
using System.Linq;
using Meldanor.Utility;

namespace VelsaVel.Services.UpdateChecker
{
	public class DalrevoVersion
	{
		internal DalrevoVersion(Version version, Uri uri, long length, DalrevoUpdateImportance importance, TargetSystems targetSystems, string? notes)
		{
			this.Version = version;
			this.InstallerUri = uri;
			this.InstallerLength = length;
			this.Importance = importance;
			this.TargetSystems = targetSystems;
			// Blank notes become an empty string, so Notes is never null.
			this.Notes = String.IsNullOrWhiteSpace(notes) ? "" : notes!.Trim();
			this.VersionDateTime = version.GetBuildDateTime();
			var summaryParts = new[] {
				this.Version.ToString(),
				this.VersionDateTime.ToString("d", CultureInfo.CurrentCulture),
				this.Notes
			};
			// Drops blank parts before joining with a dash, so an entry without notes reads as
			// version - date rather than ending in a trailing separator.
			this.Summary = summaryParts.Where(c => !String.IsNullOrWhiteSpace(c)).StringJoin(" - ");
		}

		public Uri InstallerUri { get; }
		public Version Version { get; }
		public long InstallerLength { get; }
		public DalrevoUpdateImportance Importance { get; }
		public TargetSystems TargetSystems { get; }
		public string Notes { get; }

		public DateTime VersionDateTime { get; }

		public string Summary { get; }

		/// <summary>
		/// Returns True if this version update is important OR if the user's current <paramref name="currentTargetSystem"/> is present
		/// </summary>
		public bool IsImportantOrApplicable(TargetSystem currentTargetSystem)
		{
			if(this.Importance == DalrevoUpdateImportance.All) {
				return true;
			}
			// Any importance other than All or OnlyAffected returns false, as does OnlyAffected
			// when the flags lack the current target system.
			return this.Importance == DalrevoUpdateImportance.OnlyAffected
				&& this.TargetSystems.HasTargetSystem(currentTargetSystem);
		}
	}
}
