/*
 * Parses a plain-text versions file into version entries sorted by version. A header line naming
 * format 1.x must come first, optionally after one blank line, or the result is null. Each later
 * line is matched against the richer 1.1 layout first and the 1.0 layout second, and lines that
 * match neither or hold unparsable fields are dropped silently. Target-system lists accept both
 * current flag names and older aliases, combined into one flags value.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace VelsaVel.Services
{
    public class VersionsFileReader : IVersionsFileReader
    {
        public static VersionsFileReader Instance { get; } = new VersionsFileReader();

        #region Configuration of parsing
        private const RegexOptions _ro = RegexOptions.IgnoreCase |
            RegexOptions.Compiled |
            RegexOptions.CultureInvariant;
        /// <summary>
        /// Matches a header such as "# version 1.1"; the minor number is captured but not used.
        /// </summary>
        private static readonly Regex _versionsFileHeaderV1 = new Regex(@"^\# version 1\.(\d+)", _ro);
        /// <summary>
        /// A 1.0 line holds a four-part version, a download URI and an installer length, separated
        /// by single spaces; anything after them is ignored.
        /// </summary>
        private static readonly Regex _versions10Line = new Regex(@"^(\d+\.\d+\.\d+\.\d+) (\S+) (\d+)", _ro);
        // 1.1+ version line regex: version, download, length, importance, target systems and quoted notes
        private static readonly Regex _versions11Line = new Regex(@"^(\d+\.\d+\.\d+\.\d+) (\S+) (\d+) (\S+) (\S+) \""([^\""]+)\""", _ro);

        private static readonly char[] _sep = new char[] { ',' };
        #endregion
        private VersionsFileReader() { }

        public async Task<System.Collections.Generic.List<DalrevoVersion>> ReadVersionsAsync(TextReader reader)
        {
            var line = await reader.ReadLineAsync().ConfigureAwait(false);

            // Only one leading blank line is skipped; a second one makes the header check fail.
            if (string.IsNullOrWhiteSpace(line)) {
                // Skip over blank line *if* it's at the beginning
                line = await reader.ReadLineAsync().ConfigureAwait(false);
            }
            var m = _versionsFileHeaderV1.Match(line);
            if (!m.Success) {
                // header line of file couldn't be parsed
                return null;
            }

            var versions = new System.Collections.Generic.List<DalrevoVersion>();
            while ((line = await reader.ReadLineAsync().ConfigureAwait(false)) != null) {
                // Regular match expected...
                var m11 = _versions11Line.Match(line);
                // Tried before the 1.0 pattern because a 1.1 line also matches the 1.0 prefix and
                // would lose its importance, systems and notes. Groups.Count includes the whole
                // match as group 0. A 1.1 line with empty quotes fails here, since the notes need
                // at least one character, and falls back to the 1.0 reading.
                if ((m11.Success) && (m11.Groups.Count == 7)) {
                    var v = FromVersion11(m11);
                    if (v != null) {
                        versions.Add(v);
                    }
                }
                else {
                    // Second match case tries for 1.0 version file
                    var m10 = _versions10Line.Match(line);
                    if (m10.Success && (m10.Groups.Count == 4)) {
                        var v = FromVersion10(m10);
                        if (v != null) {
                            versions.Add(v);
                        }
                    }
                }
            }

            // Callers rely on this ascending order when they take the last entry as the latest
            // version.
            versions.Sort((x, y) => x.Version.CompareTo(y.Version));
            return versions;
        }

        private static DalrevoVersion FromVersion10(Match match)
        {
            var versionValue = match.Groups[1].Value;
            var downloadValue = match.Groups[2].Value;
            var lengthValue = match.Groups[3].Value;
            // Non-short-circuit & runs every TryParse, so each out variable is definitely
            // assigned; any single failure still drops the line.
            var parsed = Version.TryParse(versionValue, out var version) &
              Uri.TryCreate(downloadValue, UriKind.Absolute, out var uri) &
              long.TryParse(lengthValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out var length);
            if (!parsed) {
                return null;
            }

            // 1.0 lines carry no importance or systems, so they default to All with no target
            // systems, which makes them apply everywhere.
            return new DalrevoVersion(
                version,
                uri,
                length,
                DalrevoUpdateImportance.All,
                TargetSystems.None,
                "");
        }

        private static DalrevoVersion FromVersion11(Match match)
        {
            var versionValue = match.Groups[1].Value;
            var downloadValue = match.Groups[2].Value;
            var lengthValue = match.Groups[3].Value;
            var importanceValue = match.Groups[4].Value;
            var systemValue = match.Groups[5].Value;
            var notesValue = match.Groups[6].Value;
            var parsed = Version.TryParse(versionValue, out var version) &
              Uri.TryCreate(downloadValue, UriKind.Absolute, out var uri) &
              long.TryParse(lengthValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out var length) &
              Enum.TryParse(importanceValue, true, out DalrevoUpdateImportance importance);
            if (!parsed) {         // need version, download, length and importance
                return null;
            }
            // Matching this file with current or legacy Target System naming.
            TargetSystems targetSystems = ParseTargetSystems(systemValue);

            return new DalrevoVersion(version, uri, length, importance, targetSystems, notesValue);
        }
        /// <summary>
        /// Splits on commas, trims each name, looks it up in the legacy alias map and then as a
        /// case-insensitive enum name, drops unknown names and ORs the rest onto None. Example:
        /// "MSSqlServer, MimeRix, Foo" gives DbSqlServer | DbFirebird. Empty or whitespace input
        /// throws, while a value like ",," yields None.
        /// </summary>
        public static TargetSystems ParseTargetSystems(string versionsFileValue)
        {
            if (versionsFileValue == null) {
                throw new ArgumentNullException(nameof(versionsFileValue));
            }
            if (string.IsNullOrWhiteSpace(versionsFileValue)) {
                throw new ArgumentException("Value cannot be empty or whitespace.", nameof(versionsFileValue));
            }


            return versionsFileValue.Split(_sep, StringSplitOptions.RemoveEmptyEntries)
                .Select(v => v.Trim())
                .Select(v => {
                    if (_legacyV11DalrevoFeatures.TryGetValue(v, out var target)) {
                        return target;
                    }
                    if (Enum.TryParse<TargetSystems>(v, true, out target)) {
                        return target;
                    }
                    return (TargetSystems?)null;
                })
                .Where(t => t.HasValue)
                .Select(t => t.Value)
                .Aggregate(TargetSystems.None, (state,newValue) => state | newValue);
        }
        /// <summary>
        /// Maps legacy v1.1 target system values to new values.
        /// Use case-insensitive dictionary to start.
        /// </summary>
        private static readonly Dictionary<string, TargetSystems> _legacyV11DalrevoFeatures = new Dictionary<string, TargetSystems>(StringComparer.OrdinalIgnoreCase) {
            { "MSSqlServer", TargetSystems.DbSqlServer },
            { "MSAccess", TargetSystems.DbAccess },
            { "Firebird", TargetSystems.DbFirebird },
            { "AllData", TargetSystems.AllDataServiceCenter },
            { "MaxxTraxx", TargetSystems.MaxxTraxx },
            { "MitchellAccess", TargetSystems.MitchellAccess },
            { "MitchellSql", TargetSystems.MitchellSql },
            { "MimeRix", TargetSystems.DbFirebird },
            { "ROWriterAccess", TargetSystems.ROWriterAccess },
            { "ROWriterSql", TargetSystems.ROWriterSql },
            { "VastOffice", TargetSystems.Vast },
        };
	}
}
