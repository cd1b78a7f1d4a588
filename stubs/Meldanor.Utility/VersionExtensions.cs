// Stands in for Meldanor.Utility's Version extensions.
namespace Meldanor.Utility
{
    public static class VersionExtensions
    {
        /// <summary>
        /// The build time that an automatic version ("1.0.*") encodes: Build counts days since 2000-01-01 and
        /// Revision half-seconds since midnight (local time).
        /// </summary>
        public static DateTime GetBuildDateTime(this Version version)
        {
            if (version == null) throw new ArgumentNullException(nameof(version));
            return new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Local)
                .AddDays(Math.Max(0, version.Build))
                .AddSeconds(Math.Max(0, version.Revision) * 2);
        }
    }
}
