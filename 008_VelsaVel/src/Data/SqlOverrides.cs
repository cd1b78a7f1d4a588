/*
 * Caches the text of each .sql file in the assembly's directory, keyed by file name without regard
 * to case, and serves lookups from that cache. Reload rebuilds the cache and must run before
 * TryGetSqlFile can find anything; until then, or when the assembly has no directory, lookups
 * return null.
 */
#nullable enable

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

using Meldanor.Utility;

namespace VelsaVel.Data
{
    public static class SqlOverrides
    {
        static readonly object _reloadLock = new object();
        static readonly ConcurrentDictionary<string, string> _sqlFiles = new ConcurrentDictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public static IReadOnlyList<FileInfo> Reload()
        {
            // The lock keeps two reloads from interleaving; readers take no lock, so a lookup made
            // during a reload may see only the files added so far.
            lock (_reloadLock)
            {
                FileInfo[] sqlFiles = GetSqlFiles();

                _sqlFiles.Clear();

                foreach (FileInfo fi in sqlFiles)
                {
                    string key = fi.Name;
                    string value = File.ReadAllText(fi.FullName, Encoding2.Utf8NoBom);
                    _sqlFiles[ key ] = value;
                }

                return sqlFiles;
            }
        }

        static FileInfo[] GetSqlFiles()
        {
            string? location = typeof(SqlOverrides).Assembly.Location;
            if (location.IsSet())
            {
                FileInfo assemblyFile = new FileInfo(location);
                DirectoryInfo? dir = assemblyFile.Directory;

                if (!(dir is null))
                {
                    return dir.GetFiles("*.sql", SearchOption.TopDirectoryOnly);
                }
            }

            return Array.Empty<FileInfo>(); // Not an error.
        }

        internal static string? TryGetSqlFile(string name)
        {
            if (ArgEx.IsInvalid(name, nameof(name), out ArgumentException? ex))
            {
                throw ex;
            }

            // The comparer is OrdinalIgnoreCase, so "Orders.SQL" finds a file named orders.sql.
            if (_sqlFiles.TryGetValue(name, out string? content))
            {
                return content;
            }

            return null;
        }
    }
}
