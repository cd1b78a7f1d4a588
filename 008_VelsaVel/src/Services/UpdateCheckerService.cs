/*
 * Checks for newer releases by asking an update client for the parsed versions list, recording the
 * check time in the registry, and classifying the running version against the highest listed
 * version. Exceptions from fetching or parsing become an exception result rather than propagating,
 * and the time is written only when the fetch returned without throwing. LastCheckForUpdatesUtc
 * reads that registry value back lazily.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using VelsaVel.Config;
namespace VelsaVel.Services
{
    public class UpdateCheckerService : IUpdateCheckerService
    {
        private static UpdateCheckerService CreateDefaultInstance()
        {
            return new UpdateCheckerService(
                AzureBlobStorageUpdateCheckerClient.Instance,
                VersionsFileReader.Instance);
        }

        /// <summary>
        /// Shared instance wired to the blob-storage client and the singleton versions reader.
        /// </summary>
        public static UpdateCheckerService DefaultInstance { get; } = CreateDefaultInstance();

        private readonly IUpdateCheckerClient client;
        private readonly IVersionsFileReader reader;

        public UpdateCheckerService(IUpdateCheckerClient client, IVersionsFileReader reader)
        {
            this.client = client ?? throw new ArgumentNullException(nameof(client));
            this.reader = reader ?? throw new ArgumentNullException(nameof(reader));
        }

        private DateTime lastCheckForUpdatesUtc = DateTime.MinValue;

        public DateTime LastCheckForUpdatesUtc {
            get {
                // MinValue means not loaded yet; a missing or unparsable registry value keeps it
                // there, so the registry is read again on the next get.
                if (lastCheckForUpdatesUtc == DateTime.MinValue) {
                    var value = ActualConfig.GetVelsaVelRegistryString("LastUpdateCheck");
                    // "u" is the universal sortable pattern that CheckForUpdateAsync writes; the
                    // styles keep the parsed result in UTC.
                    if (DateTime.TryParseExact(value, "u", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out var dt)) {
                        lastCheckForUpdatesUtc = dt;
                    }
                }
                return lastCheckForUpdatesUtc;
            }
        }

        public async Task<DalrevoUpdateResult> CheckForUpdateAsync(Version currentVersion, TargetSystem currentTargetSystem)
        {
            System.Collections.Generic.List<DalrevoVersion> versions;
            try {
                versions = await client.GetVersionsAsync(reader).ConfigureAwait(false);
            }
            catch (Exception ex) {
                return new DalrevoUpdateResult(ex);
            }
            // Written before the result checks, so an unreadable or empty versions file still
            // counts as a completed check.
            ActualConfig.SetVelsaVelRegistryString(
                "LastUpdateCheck",
                DateTime.UtcNow.ToString("u", CultureInfo.InvariantCulture));
            // The versions reader returns null when the header line does not match.
            if (versions == null) {
                return new DalrevoUpdateResult(currentVersion, DalrevoUpdateStatus.CouldNotParseVersionsFile);
            }
            if (versions.Count == 0) {
                return new DalrevoUpdateResult(currentVersion, DalrevoUpdateStatus.NoUpdatesParsed);
            }
            var status = GetUpdateStatus(currentVersion, currentTargetSystem, versions);
            var result = new DalrevoUpdateResult(currentVersion, status, versions);
            return result;
        }

        private static DalrevoUpdateStatus GetUpdateStatus(Version currentVersion, TargetSystem currentTargetSystem, System.Collections.Generic.List<DalrevoVersion> versions)
        {
            // Relies on the list being non-empty and sorted ascending, so Last is the highest
            // version; the empty case is handled by the caller.
            var latest = versions.Last();
            if (currentVersion < latest.Version) {
                var updateAvailable = versions.Where(v => v.Version > currentVersion)
                    .Where(v => v.IsImportantOrApplicable(currentTargetSystem))
                    .Any();
                if (!updateAvailable) {
                    return DalrevoUpdateStatus.UpdateAvailableOptional;
                }
                return DalrevoUpdateStatus.UpdateAvailable;
            }
            else if (currentVersion > latest.Version) {
                return DalrevoUpdateStatus.CurrentlyHigher;
            }
            else {
                return DalrevoUpdateStatus.AlreadyLatest;
            }
        }
   }
}
