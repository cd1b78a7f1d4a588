/*
 * Holds the connection string and fixed metadata for the Advantage data source, and returns itself
 * as both the repair-order source and the shop source. The connection test runs the shop query
 * first. It then runs an order query for the first shop.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Threading;
using System.Threading.Tasks;
using Advantage.Data.Provider;
using VelsaVel.Config;
using VelsaVel.Model;
using Meldanor.Utility;

namespace VelsaVel.Data.Advantage.FreedomsoftTraction
{
    public sealed partial class TractionAdvantageDataSource : IDataSource, IRepairOrdersDataSource, IMultipleShopDataSource
    {
        public string Name { get { return DataResources.Data_TractionAdvantage; } }
        public string WindowTitleName { get { return DataResources.Data_Traction_Title; } }
        public DatabaseType DatabaseType { get { return DatabaseType.AdvantageDb; } }
        public TargetSystem TargetSystem { get { return TargetSystem.TractionAdvantage; } }
        public IRepairOrdersDataSource RepairOrders { get { return this; } }
        public IMultipleShopDataSource Shops { get { return this; } }

        public string ConnectionString { get; }

        /// <summary>
        /// A null connection string is rejected here because every query method opens its
        /// connection from this value.
        /// </summary>
        public TractionAdvantageDataSource(string connectionString)
        {
            ConnectionString = connectionString ?? throw new ArgumentNullException(nameof(connectionString));
        }

        /// <summary>
        /// Discovery uses this positional default configuration as a template for each database it
        /// finds, and also returns it alone when nothing is found.
        /// </summary>
        internal static DataSourceDefaultConfig PrototypeConfig { get; } = new DataSourceDefaultConfig(
            TargetSystem.TractionAdvantage, false, null, null, null, null, true, null, null, null, null, null, null,
            null, null, null, true, null, null, null, null, null, true, null, null, null, false, null, null, null,
            true, true, null, null, null, null, null
        );

        /// <summary>
        /// Calls the static GetRepairOrders directly with the first shop's key, so CurrentShopId is
        /// neither required nor changed. Only AdsException becomes a failure result; any other
        /// exception propagates.
        /// </summary>
        public async Task<DatabaseTestResult> TestDatabaseAsync(CancellationToken cancellationToken)
        {
            IReadOnlyList<Shop> dalrevoShops;
            try
            {
                dalrevoShops = await GetShopsAsync(cancellationToken).ConfigureAwait(false);
            }
            catch (AdsException ex)
            {
                return new DatabaseTestResult(DataResources.Data_Traction_Error_TestDatabase_GetShops_Exception + ex.Message, ex);
            }

            // An empty STORE table counts as a failed test.
            if (dalrevoShops.Count < 1)
            {
                return new DatabaseTestResult(DataResources.Data_Traction_Error_TestDatabase_GetShops_NoShops);
            }

            string dalrevoShopKey = dalrevoShops[0].ShopId.Text;
            try
            {
                // The order list is discarded; the call only shows that the status "O" query runs
                // for the first shop by name.
                GetRepairOrders(ConnectionString, dalrevoShopKey, "O");
                return DatabaseTestResult.Success;
            }
            catch (AdsException ex)
            {
                return new DatabaseTestResult(DataResources.Data_Traction_Error_TestDatabase_GetRepairOrders_Exception, ex);
            }
        }
    }
}
