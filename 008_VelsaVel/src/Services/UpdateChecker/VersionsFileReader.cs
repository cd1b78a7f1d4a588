/*
 * Parses the plain-text versions file. It expects a header line naming format 1.x, then one
 * release per line in either the 1.0 layout (version, installer URL, length) or the 1.1 layout,
 * which adds importance, target systems and quoted notes. Lines that match neither layout or fail
 * value parsing are skipped, and the result is sorted ascending by version. A null result means
 * the header was missing or did not match, which callers treat differently from an empty list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using VelsaVel.Data.WebServices;
using Meldanor.Utility;

namespace VelsaVel.Services.UpdateChecker
{
	public sealed class VersionsFileReader
		: IVersionsFileReader
	{
		private const RegexOptions OPTS = RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.CultureInvariant;

		/// <summary>
		/// Anchored only at the start, so any minor number after 1. passes and trailing text is
		/// ignored.
		/// </summary>
		private static readonly Regex _versionsFileHeaderV1 = new Regex(@"^\# version 1\.(\d+)", OPTS);
		private static readonly Regex _versions10Line = new Regex(@"^(\d+\.\d+\.\d+\.\d+) (\S+) (\d+)", OPTS);
		/// <summary>
		/// Notes must be a non-empty double-quoted run without inner quotes.
		/// </summary>
		private static readonly Regex _versions11Line = new Regex(@"^(\d+\.\d+\.\d+\.\d+) (\S+) (\d+) (\S+) (\S+) \""([^\""]+)\""", OPTS);

		private static readonly char[] _sep = new char[] { ',' };

		/// <summary>
		/// Version 1.1 files can use legacy feature names, so map the old features to new `TargetSystem`s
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
		public async Task<IReadOnlyList<DalrevoVersion>?> ReadVersionsAsync(TextReader reader, CancellationToken cancellationToken)
		{
			if(reader == null) { throw new ArgumentNullException(nameof(reader)); }
			string? line = await reader.ReadLineAsync(cancellationToken).ConfigureAwait(false);
			// If the first line is not set, one more line is tried as the header before giving up.
			if(!line.IsSet()) {
				line = await reader.ReadLineAsync(cancellationToken).ConfigureAwait(false);
			}

			if(!line.IsSet()) {
				return null;
			}

			if(!_versionsFileHeaderV1.Match(line).Success) {
				return null;
			}

			var versions = new List<DalrevoVersion>();

			while((line = await reader.ReadLineAsync(cancellationToken).ConfigureAwait(false)) != null) {
				// The 1.1 pattern is tried first because the 1.0 pattern, anchored only at the
				// start, would also match the opening of a 1.1 line and lose its extra fields.
				var mv11 = _versions11Line.Match(line);
				// Seven groups are the whole match plus the six captures.
				if(mv11.Success && mv11.Groups.Count == 7) {
					// Example data: 1.1.0.0 http://software.com/setup.msi 12345678 Optional AffectedTargetSystems "For MitchellSql and VastOffice"
					var rv = FromVersion11(mv11);
					if(rv != null) {
						versions.Add(rv);
					}
					continue;
				}
				var mv10 = _versions10Line.Match(line);
				if(mv10.Success && mv10.Groups.Count == 4) {
					// Example data: 1.1.0.0 http://software.com/setup.msi 12345678
					var rv = FromVersion10(mv10);
					if(rv != null) {
						versions.Add(rv);
					}
					continue;
				}
				// Can't parse this
			}

			// MUST sort
			versions.Sort((x, y) => x.Version.CompareTo(y.Version));
			return versions;
		}

		private static DalrevoVersion? FromVersion10(Match match)
		{
			string vers = match.Groups[1].Value; // 1.1.0.0
			string url = match.Groups[2].Value; // URL
			string len = match.Groups[3].Value; // 12345678

			// Any value that fails to parse drops the line: a relative URL or a length beyond
			// Int64 returns null.
			if(!(
				Version.TryParse(vers, out var version)
				&& Uri.TryCreate(url, UriKind.Absolute, out var uri)
				&& Int64.TryParse(len, NumberStyles.Integer, CultureInfo.InvariantCulture, out var length)
			)) {
				return null;
			}

			// 1.0 entries carry no importance field, so they count as All, with no target systems
			// and empty notes.
			return new DalrevoVersion(version, uri, length, DalrevoUpdateImportance.All, TargetSystems.None, "");
		}

		private static DalrevoVersion? FromVersion11(Match match)
		{
			string vers = match.Groups[1].Value; // 1.1.0.0
			string url = match.Groups[2].Value; // URL
			string len = match.Groups[3].Value; // 12345678
			string importance = match.Groups[4].Value; // Optional
			string targetTypes = match.Groups[5].Value; // AffectedTargetSystems
			string notes = match.Groups[6].Value; // release notes

			// Importance is matched to the enum name ignoring case; Enum.TryParse also accepts a
			// numeric string.
			if(!(
				Version.TryParse(vers, out var version)
				&& Uri.TryCreate(url, UriKind.Absolute, out var uri)
				&& Int64.TryParse(len, NumberStyles.Integer, CultureInfo.InvariantCulture, out var length)
				&& Enum.TryParse(importance, true, out DalrevoUpdateImportance ui)
			)) {
				return null;
			}

			// Group 5 is at least one non-space character, so the empty-value checks in
			// ParseTargetSystems cannot fire here.
			var targetSystems = ParseTargetSystems(targetTypes);

			return new DalrevoVersion(version, uri, length, ui, targetSystems, notes);
		}

		public static TargetSystems ParseTargetSystems(string versionsFileValue)
		{
			if(versionsFileValue == null) {
				throw new ArgumentNullException(nameof(versionsFileValue));
			}
			if(String.IsNullOrWhiteSpace(versionsFileValue)) {
				throw new ArgumentException("Value cannot be empty or whitespace.", nameof(versionsFileValue));
			}

			// Splits on commas, checks the legacy names first and then enum names ignoring case,
			// and ORs the results, so MitchellSql, VastOffice gives MitchellSql | Vast. Unknown
			// names are dropped, so a value with no known names yields None.
			return versionsFileValue.Split(_sep, StringSplitOptions.RemoveEmptyEntries)
				.Select(v => v.Trim())
				.Select<string, TargetSystems?>(v => {
					// 1.1 - legacy mappings
					if(_legacyV11DalrevoFeatures.TryGetValue(v, out var t)) {
						return t;
					}
					// 1.2 - enum values
					if(Enum.TryParse(v, true, out t)) {
						return t;
					}
					// Ignored value
					return null;
				})
				.Where(t => t.HasValue)
				.Select(t => t!.Value)
				.Aggregate(TargetSystems.None, (state, newValue) => state | newValue);
		}
	}
}
