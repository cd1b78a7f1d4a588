/*
 * Reads shops, repair-order status counts and repair orders from a Traction database on Advantage
 * Database Server using the Advantage ADO.NET provider, and builds candidate connection strings
 * from the data directories it discovers. Each private query method opens its own connection, runs
 * one parameterized SQL statement and maps the rows into model objects. The public async members
 * wrap these synchronous calls in already-completed tasks. Shop-scoped queries need CurrentShopId
 * set first, because EnsureShop rejects a null or empty id. TestDatabaseAsync chains a shop lookup
 * with a repair-order query for the first shop.
 */
using Advantage.Data.Provider;
using Microsoft.Win32;
using VelsaVel.Config;
using VelsaVel.Data.Traction;
using VelsaVel.Model;
using VelsaVel.MimeRixEnterpriseClient;
using Meldanor.Utility;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;


namespace VelsaVel.Data
{
    /// <summary>
    /// A single instance serves as the top-level data source and also as its own repair-order and
    /// multi-shop sources, because RepairOrders and Shops both return this.
    /// </summary>
    public class TractionAdvantageDataSource : IDataSource, IRepairOrdersDataSource, IMultipleShopDataSource
    {
        /// <summary>
        /// Template configuration for this target system. GetConfigDefaultsAsync returns it
        /// unchanged when discovery finds nothing, and otherwise copies it once per discovered data
        /// directory.
        /// </summary>
        private static readonly DataSourceDefaultConfig _defaultConfig = new DataSourceDefaultConfig(
            TargetSystem.TractionAdvantage,
            false,
            null,
            null,
            null,
            null,
            true,
            null,
            null,
            null,
            null,
            null,
            true,
            null,
            null,
            null,
            null,
            null,
            false,
            null,
            null,
            true,
            true,
            null);

        public string Name => DataResources.Data_TractionAdvantage;

        public string WindowTitleName => DataResources.Data_Traction_Title;


        public DatabaseType DatabaseType => DatabaseType.AdvantageDb;

        public TargetSystem TargetSystem => TargetSystem.TractionAdvantage;

        //  IDataSource
        public IDueItemsDataSource DueItems => null;

        /// <summary>
        /// The same object handles repair orders, so CurrentShopId set through Shops also applies
        /// to these queries.
        /// </summary>
        public IRepairOrdersDataSource RepairOrders => this;

        public IMultipleShopDataSource Shops => this;

        /// <summary>
        /// Helper to add a named parameter to a SQL command.
        /// </summary>
        /// <param name="cmd">The SQL command.</param>
        /// <param name="name">The name of the parameter.</param>
        /// <param name="value">The value of the parameter of NULL.</param>
        /// <returns>The created parameter.</returns>
        private static AdsParameter AddParameter(AdsCommand cmd, string name, object value)
        {
            AdsParameter parameter = cmd.CreateParameter();
            parameter.ParameterName = name;
            // A C# null becomes DBNull.Value so the provider sends SQL NULL instead of an unset
            // parameter value.
            parameter.Value = value ?? DBNull.Value;
            cmd.Parameters.Add(parameter);
            return parameter;
        }

        /// <summary>
        /// Detects whether the Advantage Server is installed.
        /// </summary>
        /// <returns>TRUE if the Advantage service registry key exists.  FALSE otherwise.</returns>
        private static bool IsAdvantageServerInstalledLocally()
        {
            const string serverRegistryKeySubKey = @"SYSTEM\CurrentControlSet\services\Advantage";

            // OpenSubKey returns null when the key is absent, so presence alone is the test. The
            // key is opened read-only and disposed straight away.
            using (RegistryKey serviceRegistryKey = Registry.LocalMachine.OpenSubKey(serverRegistryKeySubKey, writable: false))
            {
                return (serviceRegistryKey != null);
            }
        }

        /// <summary>
        /// Discovers installed Traction Advantage databases.
        /// </summary>
        /// <param name="cancellationToken">A token used to cancel the operation.</param>
        /// <returns>A task that represents the asynchronous operation.  The result contains a list of available default configurations.</returns>
        public async Task<IReadOnlyList<DataSourceDefaultConfig>> GetConfigDefaultsAsync(long token, bool networkDiscovery, CancellationToken cancellationToken)
        {
            // Discovery yields zero or more data directories. Each one becomes its own connection
            // string below.
            IReadOnlyList<string> dataDirs = await TractionUtility.DiscoverTractionDatabasesAsync(token, cancellationToken).ConfigureAwait(false);

            // One builder is reused for every directory. TableType is set once and stays CDX, and
            // only DataSource changes per iteration, so each ToString call is a separate snapshot.
            var builder = new AdsConnectionStringBuilder();
            builder.TableType = "CDX";

            var configs = new List<DataSourceDefaultConfig>();
            foreach (string dataDir in dataDirs)
            {
                builder.DataSource = dataDir;

                string connectionString = builder.ToString();

                // Derives a config from the shared template, adding the flag and the directory's
                // connection string.
                configs.Add(new DataSourceDefaultConfig(_defaultConfig, true, connectionString));
            }

            // Always offer the default config...
            if (configs.Count == 0) configs.Add(_defaultConfig);

            return configs;
        }

        public string ConnectionString { get; set; }

        public async Task<DatabaseTestResult> TestDatabaseAsync(CancellationToken cancellationToken)
        {
            IList<Shop> shops;
            try
            {
                // Any failure while listing shops becomes a failed test result whose message has
                // the exception text appended, instead of propagating.
                shops = await GetShopsAsync(cancellationToken).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                return new DatabaseTestResult(DataResources.Data_Traction_Error_TestDatabase_GetShops_Exception + e.Message, e);
            }
            // A database without STORE rows cannot be tested further, because every repair-order
            // query is filtered by a store key.
            if (shops.Count < 1)
            {
                return new DatabaseTestResult(DataResources.Data_Traction_Error_TestDatabase_GetShops_NoShops);
            }

            // Just take the first shop to test the database
            //  Use a "status" that we know exists
            string testShopKey = shops[0].ShopId.Text;
            // The returned orders are discarded. The test only checks that the joined query runs
            // without throwing.
            string testStatus = "O";

            try
            {
                // This call reads the ConnectionString property directly, whereas the other
                // queries go through GetConnectionString().
                GetRepairOrders(ConnectionString, testShopKey, testStatus);
                return DatabaseTestResult.Success;
            }
            catch (Exception e)
            {
                return new DatabaseTestResult(DataResources.Data_Traction_Error_TestDatabase_GetRepairOrders_Exception, e);
            }
        }

        //  IRepairOrdersDataSource
        public Task<IList<RepairOrderStatus>> GetStatusValuesAsync(CancellationToken cancellationToken)
        {
            // The method is not async, so a missing shop throws straight to the caller rather than
            // coming back as a faulted task.
            EnsureShop();
            return Task.FromResult(GetStatusValues(this.GetConnectionString(), CurrentShopId.Text));
        }

        private static IList<RepairOrderStatus> GetStatusValues(string connectionString, string shopKey)
        {
            using (var connection = new AdsConnection(connectionString))
            using (var cmd = connection.CreateCommand())
            {
                connection.Open();
                // Returns one row per distinct STATUS value for the store, with the number of
                // orders holding it, sorted by status.
                cmd.CommandText = @"
SELECT
	[STATUS],
	COUNT(*) AS Cnt
FROM
	[ORDER]
WHERE
	STORE_KEY = :storeKey
GROUP BY
	[STATUS]
ORDER BY
	[STATUS]
";
                AddParameter(cmd, ":storeKey", shopKey);

                using (AdsDataReader my = cmd.ExecuteReader())
                {
                    var statusValues = new List<RepairOrderStatus>();
                    while (my.Read())
                    {
                        string status = my.GetString(0);
                        int count = my.GetInt32(1);

                        // Only the first character of STATUS is used, cast to the enum. For
                        // example, "O" becomes the enum value whose underlying char is 'O'. This
                        // relies on STATUS being at least one character long.
                        RepairOrderStatus statusValue = TractionUtility.CreateROStatus((TractionRepairOrderStatus)status[0], count);

                        statusValues.Add(statusValue);
                    }

                    // An Open status with a count of zero is passed to EnsureDefault as the
                    // default entry for the list.
                    RepairOrderStatus.EnsureDefault(statusValues, TractionUtility.CreateROStatus(TractionRepairOrderStatus.Open, 0));

                    return statusValues;
                }
            }
        }

        /// <summary>
        /// Always null, so callers must go through GetRepairOrdersAsync to get data.
        /// </summary>
        public IList<RepairOrder> GetCachedRepairOrders(RepairOrderStatus status)
        {
            //  No cached RepairOrders for Traction Advantage...
            return null;
        }

        public Task<IList<RepairOrder>> GetRepairOrdersAsync(RepairOrderStatus status, CancellationToken cancellationToken)
        {
            // The null check runs before EnsureShop, so a null status is reported even when no
            // shop is selected.
            if (status == null) throw new ArgumentNullException(nameof(status));

            EnsureShop();
            // The status's DatabaseIdentifier is the raw value compared against ORDER.STATUS, for
            // example "O".
            return Task.FromResult(GetRepairOrders(this.GetConnectionString(), CurrentShopId.Text, status.DatabaseIdentifier));
        }

        private static IList<RepairOrder> GetRepairOrders(string connectionString, string shopKey, string status)
        {
            using (var connection = new AdsConnection(connectionString))
            using (var cmd = connection.CreateCommand())
            {
                connection.Open();
                // Both joins are LEFT OUTER, so columns 12–26 are null when an order has no
                // matching VEHICLE or CUSTOMER row. That is why they are read with nullable
                // getters further down.
                cmd.CommandText = @"
SELECT
	[ORDER].[KEY],           --  0 -- CHAR(9)
	[ORDER].INVOICE,         --  1 -- CHAR(7)
	[ORDER].DATE_ADDED,      --  2 -- DATE(8)
	[ORDER].[STATUS],        --  3 -- CHAR(1)
	[ORDER].CUST_KEY,        --  4 -- CHAR(9)
	[ORDER].[NAME],          --  5 -- CHAR(42)
	[ORDER].VEH_KEY,         --  6 -- CHAR(9)
	[ORDER].VEH_MAKE,        --  7 -- CHAR(25)
	[ORDER].VEH_MODEL,       --  8 -- CHAR(35)
	[ORDER].VEH_YEAR,        --  9 -- CHAR(4)
	[ORDER].VEH_TAG,         -- 10 -- CHAR(10)
	[ORDER].VEH_MILAGE,      -- 11 -- NUMERIC(7)
	
	VEHICLE.CUST_KEY,        -- 12
	VEHICLE.[YEAR],          -- 13
	VEHICLE.MAKE,            -- 14
	VEHICLE.MODEL,           -- 15
	VEHICLE.VIN,             -- 16
	VEHICLE.MILES,           -- 17
	VEHICLE.STATE,           -- 18
	
	CUSTOMER.COMPANY,        -- 19
	CUSTOMER.FNAME,          -- 20
	CUSTOMER.LNAME,          -- 21
	CUSTOMER.EMAIL,          -- 22
	CUSTOMER.H_PHONE,        -- 23
	CUSTOMER.W_PHONE,        -- 24
	CUSTOMER.F_PHONE,        -- 25
	CUSTOMER.M_PHONE         -- 26

FROM
	[ORDER]
	LEFT OUTER JOIN VEHICLE  ON [ORDER].VEH_KEY  = VEHICLE.[KEY]
	LEFT OUTER JOIN CUSTOMER ON [ORDER].CUST_KEY = CUSTOMER.[KEY]
WHERE
	[ORDER].STORE_KEY = :storeKey
	AND
	STATUS = :status
";
                AddParameter(cmd, ":storeKey", shopKey);
                AddParameter(cmd, ":status", status);

                using (AdsDataReader my = cmd.ExecuteReader())
                {
                    var repairOrders = new List<RepairOrder>();

                    while (my.Read())
                    {
                        // Mutable builder. The INVOICE column (index 1) fills both
                        // RepairOrderNumber and InvoiceNumber, and DATE_ADDED becomes
                        // AppointmentAt.
                        var repairOrder = new RepairOrderTemp
                        {
                            PrimaryKey = new DalrevoIdentifier(my.GetString(0)),
                            PrimaryKeyPrefix = "TractionAds/",
                            RepairOrderNumber = new DalrevoIdentifier(my.GetString(1)),
                            AppointmentAt = my.GetDateTime(2),
                            InvoiceNumber = new DalrevoIdentifier(my.GetString(1)),
                            Status = my.GetString(3),
                            CustomerId = new DalrevoIdentifier(my.GetString(4)),
                            VehicleId = new DalrevoIdentifier(my.GetString(6)),
                        };

                        // Vehicle fields prefer the joined VEHICLE row and fall back to the copy
                        // stored on ORDER. For example, with no matching vehicle, VehicleMake
                        // comes from ORDER.VEH_MAKE.
                        repairOrder.VehicleMake = my.GetNullableString(14) ?? my.GetNullableString(7);
                        repairOrder.VehicleModel = my.GetNullableString(15) ?? my.GetNullableString(8);
                        repairOrder.VehicleYear = RepairOrder.GetVehicleYear(my.GetNullableString(13) ?? my.GetNullableString(9));
                        // The plate exists only on ORDER, while its issuer comes from
                        // VEHICLE.STATE, so the issuer is null when the vehicle row is missing.
                        repairOrder.VehiclePlate = my.GetNullableString(10);
                        repairOrder.VehiclePlateIssuer = my.GetNullableString(18);
                        // Mileage takes VEHICLE.MILES first and falls back to ORDER.VEH_MILAGE. It
                        // is null when both are null.
                        repairOrder.VehicleMileage = my.GetNullableInt32(17) ?? my.GetNullableInt32(11);
                        repairOrder.VehicleVin = my.GetNullableString(16);

                        repairOrder.CustomerBusiness = my.GetNullableString(19);
                        // Without a CUSTOMER.FNAME, the order's NAME column fills the first name.
                        // That column is read with the non-nullable GetString.
                        repairOrder.CustomerFirstName = my.GetNullableString(20) ?? my.GetString(5);
                        repairOrder.CustomerLastName = my.GetNullableString(21);
                        repairOrder.CustomerEmail = my.GetNullableString(22);

                        // Phones are added in the order Home, Work, Fax, Mobile, and any that come
                        // back null are left out.
                        PhoneNumber homePhone = PhoneNumber.FromNullableString("Home", my.GetNullableString(23));
                        PhoneNumber workPhone = PhoneNumber.FromNullableString("Work", my.GetNullableString(24));
                        PhoneNumber faxPhone = PhoneNumber.FromNullableString("Fax", my.GetNullableString(25));
                        PhoneNumber mobilePhone = PhoneNumber.FromNullableString("Mobile", my.GetNullableString(26));

                        if (homePhone != null) repairOrder.CustomerPhones.Add(homePhone);
                        if (workPhone != null) repairOrder.CustomerPhones.Add(workPhone);
                        if (faxPhone != null) repairOrder.CustomerPhones.Add(faxPhone);
                        if (mobilePhone != null) repairOrder.CustomerPhones.Add(mobilePhone);

                        // Each row is frozen into an immutable RepairOrder before it is added to
                        // the result.
                        repairOrders.Add(repairOrder.ToImmutable());
                    }

                    return repairOrders;
                }
            }
        }

        public void EnsureShop()
        {
            // Both a null id and an empty id count as no shop selected.
            if (CurrentShopId == null || CurrentShopId.IsEmpty) throw new ShopRequiredUserReadableException();
        }

        /// <summary>
        /// Caller-selected shop. Its Text is bound as :storeKey in the status and repair-order
        /// queries.
        /// </summary>
        public DalrevoIdentifier CurrentShopId { get; set; }

        public Task<IList<Shop>> GetShopsAsync(CancellationToken cancellationToken)
        {
            // Listing shops needs no current shop, so it can run before CurrentShopId is chosen.
            return Task.FromResult(GetShops(this.GetConnectionString()));
        }

        private static IList<Shop> GetShops(string connectionString)
        {
            using (var connection = new AdsConnection(connectionString))
            using (var cmd = connection.CreateCommand())
            {
                connection.Open();
                // Lists every store ordered by name. Each [KEY] becomes a ShopId whose text is
                // later matched against ORDER.STORE_KEY.
                cmd.CommandText = @"
SELECT
	[KEY],
	[NAME]
FROM
	STORE
ORDER BY
	[NAME]
";
                using (AdsDataReader my = cmd.ExecuteReader())
                {
                    var shops = new List<Shop>();
                    while (my.Read())
                    {
                        string key = my.GetString(0);
                        string name = my.GetString(1);

                        var shop = new Shop(new DalrevoIdentifier(key), name);
                        shops.Add(shop);
                    }

                    return shops;
                }
            }
        }
    }
}
