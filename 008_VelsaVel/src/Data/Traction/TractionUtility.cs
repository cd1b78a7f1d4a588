/*
 * Finds candidate Traction data directories and maps the single-letter status codes stored in the
 * database to enum values and RepairOrderStatus objects. Discovery collects paths from three
 * sources, in this order: a DataPath value under a key in the 32-bit registry view, a
 * Tireshop\Data folder on each ready fixed drive, and the data subfolder of each mapped network
 * share whose root holds all four expected files. The async entry point uses a lock so that
 * callers passing the same token share one discovery task, and a new token starts a fresh
 * background run. Many file-system and registry errors are swallowed per location, so one bad
 * location does not stop the others from being probed.
 */
using Microsoft.Win32;
using VelsaVel.Model;
using Meldanor.Utility;
using System;
using System.Collections.Generic;
using System.IO;
using System.Security;
using System.Threading;
using System.Threading.Tasks;

namespace VelsaVel.Data.Traction
{
    internal static class TractionUtility
    {
        /// <summary>
        /// Guards the token and task pair below, so that comparing the token and replacing the task
        /// happen as one step.
        /// </summary>
        private static readonly object _currentDiscoveryLock = new object();
        /// <summary>
        /// Holds the token of the run stored in _currentDiscoveryTask. A call with the same token
        /// reuses that task instead of starting another.
        /// </summary>
        private static long _currentDiscoveryTaskToken = 0;
        private static Task<IReadOnlyList<string>> _currentDiscoveryTask;
        /// <summary>
        /// File names that must all sit directly in a share's root for
        /// ContainsFreedomsoftTractionFiles to accept that share.
        /// </summary>
        private readonly static string[] _tireshopFiles = new string[]
        {
            "ts.exe",
            "TsTest.exe",
            "fs.ini",
            "ads.ini"
        };

        /// <summary>
        /// Maps a database status letter to the enum, ignoring case, so "c" and "C" both give
        /// Closed. Any other text throws ArgumentOutOfRangeException, and a null argument throws
        /// NullReferenceException at ToUpperInvariant.
        /// </summary>
        public static TractionRepairOrderStatus GetStatus(string databaseIdentifier)
        {
            switch (databaseIdentifier.ToUpperInvariant())
            {
                case "C": return TractionRepairOrderStatus.Closed;
                case "V": return TractionRepairOrderStatus.Void;
                case "E": return TractionRepairOrderStatus.Estimate;
                case "O": return TractionRepairOrderStatus.Open;
                default: throw new ArgumentOutOfRangeException(nameof(databaseIdentifier));
            }
        }

        public static RepairOrderStatus CreateROStatus(TractionRepairOrderStatus status, int count)
        {
            // Casting back to char recovers the letter behind the enum value, so Open gives "O".
            // The enum name, such as "Open", becomes the text, and only Open is marked as open.
            var statusKey = ((char)status).ToString();
            var statusText = status.ToString();
            return RepairOrderStatus.FromEnumText(statusKey, statusText, count, isOpen: status == TractionRepairOrderStatus.Open);
        }

        /// <summary>
        /// When the token matches the last one seen, returns the stored task, even if that task has
        /// already finished or was cancelled. Otherwise it records the token, starts a new run on
        /// the thread pool wrapped with WithWaitCancellation, and replaces the reference to the
        /// previous task.
        /// </summary>
        public static Task<IReadOnlyList<string>> DiscoverTractionDatabasesAsync(long token, CancellationToken cancellationToken)
        {
            lock (_currentDiscoveryLock)
            {
                if (token == _currentDiscoveryTaskToken)
                {
                    return _currentDiscoveryTask;
                }
                else
                {
                    _currentDiscoveryTaskToken = token;
                    _currentDiscoveryTask = Task
                            .Run(() => DiscoverTractionDatabases(cancellationToken), cancellationToken)
                            .WithWaitCancellation(cancellationToken);
                    return _currentDiscoveryTask;
                }
            }
        }

        /// <summary>
        /// Runs synchronously and checks for cancellation only between the three lookups, not
        /// inside them. Results keep the order registry, local drives, network shares, and
        /// duplicate paths are not removed.
        /// </summary>
        public static IReadOnlyList<string> DiscoverTractionDatabases(CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            var result = new List<string>();

            string registryPath = GetTireshopDataPathFromRegistry();
            if (registryPath != null)
                result.Add(registryPath);

            cancellationToken.ThrowIfCancellationRequested();

            result.AddRange(GetTireshopLocalVolumePath());

            cancellationToken.ThrowIfCancellationRequested();

            result.AddRange(GetTireshopNetworkSharePaths());

            return result;
        }

        /// <summary>
        /// Reads DataPath through the 32-bit registry view. Returns null when the key or value is
        /// missing, when the value is not a string, or when access is denied.
        /// </summary>
        private static string GetTireshopDataPathFromRegistry()
        {
            try
            {
                using (var localMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                {
                    using (RegistryKey key = localMachine.OpenSubKey(@"SOFTWARE\Wow6432Node\Freedomsoft\WebServer", false))
                    {
                        if (key == null)
                            return null;

                        return key.GetValue("DataPath", null) as string;
                    }
                }
            }
            catch (UnauthorizedAccessException)
            {
                // ignore
                return null;
            }
            catch (SecurityException)
            {
                // ignore
                return null;
            }
        }

        /// <summary>
        /// Looks for &lt;root&gt;\Tireshop\Data on every drive that is both ready and fixed, for
        /// example C:\Tireshop\Data. Other drive types are skipped, and an error while probing one
        /// drive is ignored so the remaining drives are still checked.
        /// </summary>
        private static List<string> GetTireshopLocalVolumePath()
        {
            DriveInfo[] drives;

            try
            {
                drives = DriveInfo.GetDrives();
            }
            catch (IOException)
            {
                // ignore
                return null;
            }
            catch (UnauthorizedAccessException)
            {
                // ignore
                return null;
            }

            var result = new List<string>();

            // Check each drive
            foreach (var drive in drives)
            {
                if (drive.IsReady && drive.DriveType == DriveType.Fixed)
                {
                    // Check in fixed volumes for a Tireshop\Data directory
                    var tireshopPath = Path.Combine(drive.RootDirectory.FullName, "Tireshop", "Data");
                    try
                    {
                        if (Directory.Exists(tireshopPath))
                        {
                            result.Add(tireshopPath);
                        }
                    }
                    catch (IOException)
                    {
                        // ignore
                    }
                    catch (UnauthorizedAccessException)
                    {
                        // ignore
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Accepts a mapped share only when its root holds every file in _tireshopFiles and has a
        /// data subfolder, and then returns that subfolder's full path, such as
        /// \\server\share\data. An I/O, security or bad-path error skips only that share.
        /// </summary>
        private static List<string> GetTireshopNetworkSharePaths()
        {
            var potentialShares = GetKnownSharesFromMappedDriveLetters();

            var result = new List<string>();

            foreach (var share in potentialShares)
            {
                try
                {
                    DirectoryInfo directory = new DirectoryInfo(share);

                    // Check to make sure files exist directly in the directory (and not in a subdirectory) like "ts.exe", "TsTest.exe", "fs.ini", "ads.ini"
                    if (directory.Exists && ContainsFreedomsoftTractionFiles(directory.FullName))
                    {
                        // If they do, look for a subdirectory "data"
                        DirectoryInfo tractionDirectory = new DirectoryInfo(Path.Combine(directory.FullName, "data"));

                        if (tractionDirectory.Exists)
                        {
                            result.Add(tractionDirectory.FullName);
                        }
                    }
                }
                catch (IOException)
                {
                    // ignore
                }
                catch (SecurityException)
                {
                    // ignore
                }
                catch (UnauthorizedAccessException)
                {
                    // ignore
                }
                catch (ArgumentException)
                {
                    // ignore
                }
            }

            return result;
        }

        private static bool ContainsFreedomsoftTractionFiles(string path)
        {
            // Starts as true and ANDs in each file's existence, so a single missing file makes the
            // result false. A file whose check throws leaves the result unchanged.
            bool exists = true;
            foreach (var tireshopFile in _tireshopFiles)
            {
                try
                {
                    var fileInfo = new FileInfo(Path.Combine(path, tireshopFile));
                    exists &= fileInfo.Exists;
                }
                catch (IOException)
                {
                    // ignore
                }
                catch (SecurityException)
                {
                    // ignore
                }
                catch (UnauthorizedAccessException)
                {
                    // ignore
                }
                catch (ArgumentException)
                {
                    // ignore
                }
            }
            return exists;
        }

        /// <summary>
        /// Reads HKCU\Network, where each subkey stands for one mapped drive letter, and collects
        /// the RemotePath values that are not blank. Returns an empty list when that key is absent.
        /// </summary>
        private static List<string> GetKnownSharesFromMappedDriveLetters()
        {
            var knownHostShares = new List<string>();

            using (var networkKeys = Registry.CurrentUser.OpenSubKey("Network", false))
            {
                if (networkKeys == null)
                {
                    // User doesn't have any mapped drives?
                    return knownHostShares;
                }

                foreach (string networkDrivekeyName in networkKeys.GetSubKeyNames())
                {
                    using (var key = networkKeys.OpenSubKey(networkDrivekeyName, false))
                    {
                        // A null default combined with 'as string' yields null for a missing or
                        // non-string value, and the blank check below then drops it.
                        string remotePath = key.GetValue("RemotePath", null) as string;
                        if (!string.IsNullOrWhiteSpace(remotePath))
                            knownHostShares.Add(remotePath);
                    }
                }
            }

            return knownHostShares;
        }
    }
}
