/*
 * Carries the outcome of an update check and builds its display text once, at construction, from
 * the status, the running version and the parsed version list. The general constructors store the
 * versions before computing Description, because the text for the newer and higher statuses reads
 * LatestVersion and the per-version summaries. The exception constructor records only the status
 * and the error. DalrevoVersion holds one parsed entry, precomputes its one-line summary, and
 * decides whether that entry matters to a given target system.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelsaVel.ElevateDbUtility;
using Sfcd.Utility;
namespace VelsaVel.Services
{
    /// <summary>
    ///   Contains the result of an update check.
    /// </summary>
    /// <remarks>
    ///   <para>This is a public class, since we need to display it in form.</para>
    /// </remarks>
    public class DalrevoUpdateResult
    {
        public Version CurrentVersion { get; }
        public DateTime CurrentVersionDate { get; }
        public DalrevoUpdateStatus Status { get; }

        public Exception Exception { get; }

        /// <summary>
        /// Last entry of AllVersions, which is the highest version when the list is sorted
        /// ascending as the versions reader returns it; null when the list is null or empty.
        /// </summary>
        public DalrevoVersion LatestVersion => AllVersions?.LastOrDefault();

        public string Description { get; }

        public IReadOnlyList<DalrevoVersion> AllVersions { get; }

        internal DalrevoUpdateResult(Version currentVersion, DalrevoUpdateStatus status, IReadOnlyList<DalrevoVersion> versions)
        {
            CurrentVersion = currentVersion;
            CurrentVersionDate = currentVersion.GetBuildDateTime();
            Status = status;
            AllVersions = versions;
            // Must run after AllVersions is assigned, since several status texts read
            // LatestVersion and GetAllMessages.
            Description = GetStatusDescriptionText();
        }

        /// <summary>
        /// Used for statuses whose text needs no versions, such as a parse failure or an empty
        /// list, so AllVersions stays null.
        /// </summary>
        internal DalrevoUpdateResult(Version currentVersion, DalrevoUpdateStatus status) : this(currentVersion, status, null) { }

        internal DalrevoUpdateResult(Exception ex)
        {
            Status = DalrevoUpdateStatus.Exception;
            Exception = ex;
        }

        /// <summary>
        /// Joins the summaries of every listed version newer than CurrentVersion, one per
        /// CRLF-separated line, in list order.
        /// </summary>
        public string GetAllMessages()
            => AllVersions.Where(v => v.Version > CurrentVersion)
                .Select(v => v.Summary)
                .StringJoin("\r\n");

        private string GetStatusDescriptionText()
        {
            switch (Status) {
                case DalrevoUpdateStatus.AlreadyLatest:
                    return ResourcesFormatter.DalrevoUpdate_AlreadyLatest(CurrentVersion, CurrentVersionDate);
                case DalrevoUpdateStatus.CurrentlyHigher:
                    return ResourcesFormatter.DalrevoUpdate_CurrentlyHigher(CurrentVersion, CurrentVersionDate, LatestVersion.Version, LatestVersion.VersionDateTime);
                case DalrevoUpdateStatus.UpdateAvailable:
                    return ResourcesFormatter.DalrevoUpdate_UpdateAvailable(CurrentVersion, CurrentVersionDate, LatestVersion.Version, LatestVersion.VersionDateTime, GetAllMessages());
                case DalrevoUpdateStatus.UpdateAvailableOptional:
                    return ResourcesFormatter.DalrevoUpdate_UpdateAvailableOptional(CurrentVersion, CurrentVersionDate, LatestVersion.Version, LatestVersion.VersionDateTime, GetAllMessages());
                case DalrevoUpdateStatus.CouldNotParseVersionsFile:
                    return DataResources.DalrevoUpdate_ParseError;
                case DalrevoUpdateStatus.NoUpdatesParsed:
                    return DataResources.DalrevoUpdate_NoUpdatesParsed;
                case DalrevoUpdateStatus.Exception:
                    var sb = string.Empty;
                    // Walks the inner-exception chain and joins the messages with ": "; for
                    // example, an outer "Download failed" wrapping "Timeout" gives "Download
                    // failed: Timeout".
                    for (var ex = Exception; ex != null; ex = ex.InnerException) {
                        if (sb.Length > 0) {
                            sb += ": ";
                        }
                        sb += ex.Message;
                    }
                    return ResourcesFormatter.DalrevoUpdate_Exception(sb);
                default:
                    throw new InvalidOperationException("Invalid DalrevoUpdateStatus value: \"" + Status.ToString() + "\".");
            }
        }
    }

    public class DalrevoVersion
    {
        public Uri InstallerUri { get; }
        public Version Version { get; }
        public long InstallerLength { get; }

        public DalrevoUpdateImportance Importance { get; }
        public TargetSystems TargetSystems { get; }
        public string Notes { get; }
        public DateTime VersionDateTime { get; }
        public string Summary { get; }

        internal DalrevoVersion(Version version, Uri uri, long length, DalrevoUpdateImportance importance, TargetSystems targetSystems, string notes)
        {
            Version = version;
            InstallerUri = uri;
            InstallerLength = length;
            Importance = importance;
            TargetSystems = targetSystems;
            // Blank or null notes become an empty string so that Summary can drop them.
            Notes = string.IsNullOrWhiteSpace(notes) ? "" : notes.Trim();

            VersionDateTime = version.GetBuildDateTime();

            string[] parts = { Version.ToString(), VersionDateTime.ToString("d", System.Globalization.CultureInfo.CurrentCulture), Notes };

            // Joins the non-blank parts with " - ", giving version, culture short date and notes;
            // with empty notes only the first two appear, with no trailing separator.
            Summary = parts.Where(c => !string.IsNullOrWhiteSpace(c))
                .StringJoin(" - ");
        }

        public bool IsImportantOrApplicable(TargetSystem currentTargetSystem)
        {
            // All always applies, OnlyAffected applies only when the flags include the current
            // target system, and any other importance value never does.
            switch (Importance) {
                case DalrevoUpdateImportance.All:
                    return true;
                case DalrevoUpdateImportance.OnlyAffected:
                    return TargetSystems.HasTargetSystem(currentTargetSystem);
                default:
                    return false;
            }
        }

    }
}
