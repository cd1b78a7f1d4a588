/*
 * Runs one update check. It fetches and parses the versions file through the client and reader,
 * stamps the check time in the registry, and classifies the current version against the parsed
 * list. The last-check time is read lazily from the same registry value and cached in a field.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelsaVel.Config;

namespace VelsaVel.Services.UpdateChecker
{
	public sealed class UpdateCheckerService
		: IUpdateCheckerService
	{
		private DateTime lastCheckForUpdatesUtc = DateTime.MinValue;

		private readonly IUpdateCheckerClient client;
		private readonly IVersionsFileReader reader;

		public UpdateCheckerService(IUpdateCheckerClient client, IVersionsFileReader reader)
		{
			this.client = client ?? throw new ArgumentNullException(nameof(client));
			this.reader = reader ?? throw new ArgumentNullException(nameof(reader));
		}

		public DateTime LastCheckForUpdatesUtc
		{
			get {
				// MinValue means not loaded yet. A missing or unparseable value leaves it there,
				// so the registry is read again on the next access.
				if(this.lastCheckForUpdatesUtc == DateTime.MinValue) {
					if(DateTime.TryParseExact(ActualConfig.GetVelsaVelRegistryString("LastUpdateCheck"), "u", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out var u)) {
						this.lastCheckForUpdatesUtc = u;
					}
				}
				return this.lastCheckForUpdatesUtc;
			}
		}

		public async Task<DalrevoUpdateResult> CheckForUpdateAsync(Version currentVersion, TargetSystem currentTargetSystem, CancellationToken cancellationToken)
		{
			IReadOnlyList<DalrevoVersion>? versions;
			try {
				versions = await this.client.GetVersionsAsync(this.reader, cancellationToken).ConfigureAwait(false);
			}
			catch(Exception ex) {
				return new DalrevoUpdateResult(ex);
			}

			// Stamped once a download succeeds, even if the file then proves unparseable or empty.
			ActualConfig.SetVelsaVelRegistryString("LastUpdateCheck", DateTime.UtcNow.ToString("u", CultureInfo.InvariantCulture));

			if(versions == null) {
				return new DalrevoUpdateResult(currentVersion, DalrevoUpdateStatus.CouldNotParseVersionsFile);
			}
			if(versions.Count == 0) {
				return new DalrevoUpdateResult(currentVersion, DalrevoUpdateStatus.NoUpdatesParsed);
			}

			var status = GetUpdateStatus(currentVersion, currentTargetSystem, versions);
			return new DalrevoUpdateResult(currentVersion, status, versions);
		}

		private static DalrevoUpdateStatus GetUpdateStatus(Version currentVersion, TargetSystem currentTargetSystem, IReadOnlyList<DalrevoVersion> versions)
		{
			// versions are already sorted
			var latestVersion = versions[versions.Count - 1];
			// For example, running 1.2 against 1.1, 1.3 and 1.4: the latest, 1.4, is higher, so
			// the status is UpdateAvailable if 1.3 or 1.4 is important or applicable, and
			// UpdateAvailableOptional otherwise.
			if(currentVersion < latestVersion.Version) {
				if(versions
					.Where(v => v.Version > currentVersion)
					.Where(v => v.IsImportantOrApplicable(currentTargetSystem))
					.Any()
				) {
					return DalrevoUpdateStatus.UpdateAvailable;
				}
				return DalrevoUpdateStatus.UpdateAvailableOptional;
			}
			if(currentVersion > latestVersion.Version) {
				return DalrevoUpdateStatus.CurrentlyHigher;
			}
			return DalrevoUpdateStatus.AlreadyLatest;
		}
	}
}
