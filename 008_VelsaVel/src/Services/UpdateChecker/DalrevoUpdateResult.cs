/*
 * Packages the outcome of one update check: the running version and its build date, the status,
 * the parsed version list and a ready-made description for display. Normal results derive the
 * latest version and the description from the list. Exception results keep the exception, leave
 * CurrentVersion null and build the description from the message chain.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using ExhaustiveMatching;
using Meldanor.Utility;

namespace VelsaVel.Services.UpdateChecker
{
	public class DalrevoUpdateResult
	{
		internal DalrevoUpdateResult(Version currentVersion, DalrevoUpdateStatus status, IReadOnlyList<DalrevoVersion>? versions)
		{
			this.CurrentVersion = currentVersion;
			this.CurrentVersionDate = currentVersion.GetBuildDateTime();
			this.Status = status;
			// With no versions there is no latest version and Description stays empty, whatever
			// the status.
			if(versions == null || versions.Count == 0) {
				this.AllVersions = Array.Empty<DalrevoVersion>();
				this.LatestVersion = null;
				this.Description = "";
			}
			else {
				this.AllVersions = versions;
				// Takes the last entry as the latest, relying on the list being sorted ascending
				// by version, which VersionsFileReader ensures by sorting.
				this.LatestVersion = versions[versions.Count - 1];
				var msg = this.GetAllMessages();
				this.Description = GetStatusDescriptionText(status, currentVersion, this.CurrentVersionDate, this.LatestVersion, msg);
			}
		}
		internal DalrevoUpdateResult(Version currentVersion, DalrevoUpdateStatus errorStatus)
			: this(currentVersion, errorStatus, null)
		{
		}
		internal DalrevoUpdateResult(Exception ex)
		{
			this.Status = DalrevoUpdateStatus.Exception;
			this.Exception = ex;
			// CurrentVersionDate stays at default(DateTime) here, since no version is known.
			this.CurrentVersion = null;
			this.Description = GetExceptionStatusDescriptionText(ex);
			this.AllVersions = Array.Empty<DalrevoVersion>();
		}

		public Version? CurrentVersion { get; }

		public DateTime CurrentVersionDate { get; }
		public DalrevoUpdateStatus Status { get; }

		public Exception? Exception { get; }
		public string Description { get; }
		public DalrevoVersion? LatestVersion { get; }

		public IReadOnlyList<DalrevoVersion> AllVersions { get; }

		public string GetAllMessages()
		{
			// Joins the summaries of every version newer than the current one with CRLF; this text
			// goes into the update-available messages.
			return this.AllVersions.Where(v => v.Version > this.CurrentVersion).Select(v => v.Summary).StringJoin("\r\n");
		}

		private static string GetStatusDescriptionText(DalrevoUpdateStatus status, Version currentVersion, DateTime currentVersionDate, DalrevoVersion latestVersion, string allMessages)
		{
			// Statuses without a case, including Exception, reach ExhaustiveMatch.Failed; the
			// exception constructor never calls this method.
			switch(status) {
				default:
					throw ExhaustiveMatch.Failed(status);
				case DalrevoUpdateStatus.AlreadyLatest:
					return ResourcesFormatter.DalrevoUpdate_AlreadyLatest(currentVersion, currentVersionDate);
				case DalrevoUpdateStatus.CurrentlyHigher:
					return ResourcesFormatter.DalrevoUpdate_CurrentlyHigher(currentVersion, currentVersionDate, latestVersion.Version, latestVersion.VersionDateTime);
				case DalrevoUpdateStatus.UpdateAvailable:
					return ResourcesFormatter.DalrevoUpdate_UpdateAvailable(currentVersion, currentVersionDate, latestVersion.Version, latestVersion.VersionDateTime, allMessages);
				case DalrevoUpdateStatus.UpdateAvailableOptional:
					return ResourcesFormatter.DalrevoUpdate_UpdateAvailableOptional(currentVersion, currentVersionDate, latestVersion.Version, latestVersion.VersionDateTime, allMessages);
				case DalrevoUpdateStatus.CouldNotParseVersionsFile:
					return DataResources.DalrevoUpdate_ParseError;
				case DalrevoUpdateStatus.NoUpdatesParsed:
					return DataResources.DalrevoUpdate_NoUpdatesParsed;
			}
		}

		private static string GetExceptionStatusDescriptionText(Exception exception)
		{
			var sb = new StringBuilder();
			// Walks the InnerException chain, so an outer message A wrapping an inner message B
			// gives A: B.
			for(Exception? ex = exception; ex != null; ex = ex.InnerException) {
				if(sb.Length > 0) {
					sb.Append(": ");
				}
				sb.Append(ex.Message);
			}
			return ResourcesFormatter.DalrevoUpdate_Exception(sb.ToString());
		}
	}
}
