/*
 * Fills the update-check resource strings with their values through Fmt, one method per message,
 * so callers pass typed arguments instead of formatting strings themselves.
 */
using System;
using Meldanor.Utility;

namespace VelsaVel
{
	internal static class ResourcesFormatter
	{
		public static string DalrevoUpdate_AlreadyLatest(Version currentVersion, DateTime currentBuildDateTime) => DataResources.DalrevoUpdate_AlreadyLatest.Fmt(currentVersion, currentBuildDateTime);

		/// <summary>
		/// Arguments reach Fmt in parameter order: current version and date, then latest version
		/// and build date. The resource text must refer to them by those positions.
		/// </summary>
		public static string DalrevoUpdate_CurrentlyHigher(Version currentVersion, DateTime currentDateTime, Version latestVersion, DateTime latestBuildDateTime) => DataResources.DalrevoUpdate_CurrentlyHigher.Fmt(currentVersion, currentDateTime, latestVersion, latestBuildDateTime);

		public static string DalrevoUpdate_UpdateAvailable(Version currentVersion, DateTime currentDateTime, Version latestVersion, DateTime latestBuildDateTime, string notes) => DataResources.DalrevoUpdate_UpdateAvailable.Fmt(currentVersion, currentDateTime, latestVersion, latestBuildDateTime, notes);

		public static string DalrevoUpdate_UpdateAvailableOptional(Version currentVersion, DateTime currentDateTime, Version latestVersion, DateTime latestBuildDateTime, string notes) => DataResources.DalrevoUpdate_UpdateAvailableOptional.Fmt(currentVersion, currentDateTime, latestVersion, latestBuildDateTime, notes);

		/// <summary>
		/// Takes the already joined exception messages as its single argument.
		/// </summary>
		public static string DalrevoUpdate_Exception(string errorReason) => DataResources.DalrevoUpdate_Exception.Fmt(errorReason);

	}
}
