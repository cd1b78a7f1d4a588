/*
 * Builds one default configuration for each Traction database that TractionUtility finds, using a
 * CDX Advantage connection string for each.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Advantage.Data.Provider;
using Microsoft.Win32;
using VelsaVel.Config;
using VelsaVel.Data.Common.FreedomsoftTraction;

namespace VelsaVel.Data.Advantage.FreedomsoftTraction
{
    public class TractionAdvantageDiscovery : IDataSourceDiscovery
    {
        public TargetSystem ForTargetSystem { get { return TargetSystem.TractionAdvantage; } }

        public async Task<IReadOnlyList<DataSourceDefaultConfig>> GetConfigDefaultsAsync(long token, bool networkDiscovery, CancellationToken cancellationToken)
        {
            IReadOnlyList<string> traction1Files = await TractionUtility.DiscoverTractionDatabasesAsync(token, cancellationToken).ConfigureAwait( false );

            // One builder is reused for every file. Only DataSource changes on each pass, and
            // TableType stays CDX.
            AdsConnectionStringBuilder b = new AdsConnectionStringBuilder();
            b.TableType = "CDX";

            List<DataSourceDefaultConfig> ret = new List<DataSourceDefaultConfig>();
            foreach (var file in traction1Files)
            {
                b.DataSource = file;
                string cs = b.ToString();

                // Each entry copies the prototype, is marked as successfully discovered, and
                // carries its own connection string.
                ret.Add( new DataSourceDefaultConfig(
                    TractionAdvantageDataSource.PrototypeConfig,
                    discoveryWasSuccessful: true,
                    connectionString: cs
                ) );
            }

            // When no files are found, the prototype alone is returned so the caller still
            // receives one entry.
            if (ret.Count == 0)
            {
                ret.Add(TractionAdvantageDataSource.PrototypeConfig);
            }

            return ret;
        }

        private static bool IsAdvantageServerInstalledLocally()
        {
            using (RegistryKey? hklmAceServicesKey = Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\services\\Advantage", writable: false))
            {
                if (hklmAceServicesKey is not null)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
