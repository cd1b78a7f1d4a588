using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VelsaVel.Config;
using VelsaVel.Data.Common.FreedomsoftTraction;

namespace VelsaVel.Data.XBase.FreedomsoftTraction
{
    public class TractionDiscovery : IDataSourceDiscovery
    {
        public TargetSystem ForTargetSystem => TargetSystem.Traction;

        public async Task<IReadOnlyList<DataSourceDefaultConfig>> GetConfigDefaultsAsync(
            long token, bool networkDiscovery, CancellationToken cancellationToken)
        {
            // The token is passed through unchanged; this method only shapes the discovered paths
            // into suggestions.
            var dbfPaths = await TractionUtility.DiscoverTractionDatabasesAsync(token, cancellationToken)
                .ConfigureAwait(continueOnCapturedContext: false);
            
            var suggestions = new List<DataSourceDefaultConfig>();
            
            // Create a suggestion for each discovered database
            foreach (var dbfPath in dbfPaths)
            {
                // Each discovered path becomes the data directory of its own connection string.
                var suggestedCs = XBaseConnectionParameters.CreateConnectionString(
                    dataDirectoryPath: dbfPath,
                    useAsync: false,
                    useCdx: false);

                suggestions.Add(new DataSourceDefaultConfig(
                    TractionDataSource.PrototypeConfig,
                    discoveryWasSuccessful: true,
                    connectionString: suggestedCs));
            }
            
            // If nothing was found, at least return the prototype with default connection string
            if (suggestions.Count == 0)
            {
                // The result is never empty: with no databases found, the caller still gets the
                // prototype and its default connection string.
                suggestions.Add(TractionDataSource.PrototypeConfig);
            }

            return suggestions;
        }
    }
}
