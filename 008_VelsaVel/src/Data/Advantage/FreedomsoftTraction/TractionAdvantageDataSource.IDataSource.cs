/*
 * Implements the shop list and the shop-scoped repair-order queries against an Advantage database.
 * Every query opens its own AdsConnection, runs synchronously and is returned through
 * Task.FromResult, so the cancellation tokens are not used. The status and repair-order methods
 * first call EnsureShop. CurrentShopId must therefore be set, typically to a ShopId from
 * GetShopsAsync, before either of them is called. Each ORDER row is combined with its VEHICLE and
 * CUSTOMER rows, and values from those joined tables are preferred over the copies stored on the
 * order.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Advantage.Data.Provider;
using VelsaVel.Data.Common.FreedomsoftTraction;
using VelsaVel.Model;
using Meldanor.Utility;
using TractionUtility = VelsaVel.Data.Common.FreedomsoftTraction.TractionUtility;

namespace VelsaVel.Data.Advantage.FreedomsoftTraction
{
    partial class TractionAdvantageDataSource
    {
        // IDataSource.SignalRHttpRequestOptions
        IDataSourceSignalRHttpRequestOptions? IDataSource.SignalRHttpRequestOptions { get { return null; } }

        #region IRepairOrdersDataSource (ROs)

        /// <summary>
        /// EnsureShop runs before the Task is created, so a missing shop throws directly to the
        /// caller instead of producing a faulted task.
        /// </summary>
        public Task<IReadOnlyList<RepairOrderStatus>> GetStatusValuesAsync(CancellationToken cancellationToken)
        {
            DalrevoIdentifier dalrevoShopId = this.EnsureShop();

            return Task.FromResult(GetStatusValues(this.ConnectionString, dalrevoShopId.Text));
        }

        /// <summary>
        /// Returns one entry per distinct STATUS value for the store, together with the number of
        /// orders in that status, sorted by status.
        /// </summary>
        private static IReadOnlyList<RepairOrderStatus> GetStatusValues(string connectionString, string shopKey)
        {
            using (AdsConnection cnn = new AdsConnection(connectionString))
            using (AdsCommand cmd = cnn.CreateCommand())
            {
                cnn.Open();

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

                cmd.AddParameter(":storeKey", shopKey);
                using (AdsDataReader rdr = cmd.ExecuteReader())
                {
                    List<RepairOrderStatus> ret = new List<RepairOrderStatus>();

                    while (rdr.Read())
                    {
                        string databaseIdentifier = rdr.GetString( 0 );
                        int count = rdr.GetInt32( 1 );

                        // Only the first character of the status column is cast to the enum. An
                        // empty STATUS value would make the indexer throw
                        // IndexOutOfRangeException.
                        RepairOrderStatus item = TractionUtility.CreateROStatus( (TractionRepairOrderStatus)databaseIdentifier[0], count );

                        ret.Add( item );
                    }

                    // The candidate passed as the default is an Open status with a count of 0.
                    RepairOrderStatus.EnsureDefault(ret, TractionUtility.CreateROStatus(TractionRepairOrderStatus.Open, 0));

                    return ret;
                }
            }
        }

        /// <summary>
        /// No cache is kept and this always returns null, so callers must fetch orders through
        /// GetRepairOrdersAsync.
        /// </summary>
        public IReadOnlyList<RepairOrder>? GetCachedRepairOrders(RepairOrderStatus status)
        {
            return null;
        }

        /// <summary>
        /// The status's DatabaseIdentifier becomes the :status query parameter and is also stored
        /// on every returned order.
        /// </summary>
        public Task<IReadOnlyList<RepairOrder>> GetRepairOrdersAsync(RepairOrderStatus status, CancellationToken cancellationToken)
        {
            if (status is null) throw new ArgumentNullException(nameof(status));

            DalrevoIdentifier dalrevoShopId = this.EnsureShop();

            return Task.FromResult(GetRepairOrders(this.ConnectionString, dalrevoShopId.Text, status.DatabaseIdentifier));
        }

        private static IReadOnlyList<RepairOrder> GetRepairOrders(string connectionString, string shopKey, string status)
        {
            using (AdsConnection cnn = new AdsConnection(connectionString))
            using (AdsCommand cmd = cnn.CreateCommand())
            {
                cnn.Open();

                // The outer joins keep orders that have no matching vehicle or customer, and
                // columns 12 to 26 are null for those rows. The reader calls below address columns
                // by the index noted beside each one, so reordering this list breaks them.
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

                cmd.AddParameter(":storeKey", shopKey);
                cmd.AddParameter(":status", status);

                using (AdsDataReader rdr = cmd.ExecuteReader())
                {
                    List<RepairOrder> ret = new List<RepairOrder>();
                    while (rdr.Read())
                    {
                        DalrevoIdentifier ro_id = DalrevoIdentifier.FromText(rdr.GetString( 0 ), false);
                        // Every order gets this fixed protocol prefix.
                        string protocol = "TractionAds/";

                        DalrevoIdentifier roInvoice = DalrevoIdentifier.FromText(rdr.GetString(1), false);

                        DateTime createdAt = rdr.GetDateTime(2);
                        DalrevoIdentifier customerKey = DalrevoIdentifier.FromText(rdr.GetString(1), false);
                        rdr.GetString(3);

                        DalrevoIdentifier dalrevoCustomerKey = DalrevoIdentifier.FromText(rdr.GetString(4), false);
                        DalrevoIdentifier dalrevoVehicleKey = DalrevoIdentifier.FromText(rdr.GetString(6), false);

                        // If the join finds no vehicle row, the make and model fall back to the
                        // values copied onto the order.
                        string? 
                        make  = rdr.GetNullableString(14) ?? rdr.GetNullableString(7), // VEHICLE.MAKE  vs [ORDER].VEH_MAKE
                        model = rdr.GetNullableString(15) ?? rdr.GetNullableString(8); // VEHICLE.MODEL vs [ORDER].VEH_MODEL

                        // The year text is taken from VEHICLE, or from ORDER when that is null,
                        // before being parsed by GetVehicleYear.
                        int? year = RepairOrder.GetVehicleYear( rdr.GetNullableString(13) ?? rdr.GetNullableString(9) ); // VEHICLE.[YEAR] vs [ORDER].VEH_YEAR
                        // The tag comes only from the order, while the state and VIN come only
                        // from the vehicle row.
                        string? licenseTag   = rdr.GetNullableString(10);
                        string? licenseState = rdr.GetNullableString(18);
                        int? mileage = rdr.GetNullableInt32(17) ?? rdr.GetNullableInt32(11); // VEHICLE.MILES vs [ORDER].VEH_MILAGE
                        string? vin = rdr.GetNullableString(16);
                        
                        // If there is no customer row, the whole [ORDER].[NAME] value goes into
                        // firstName and lastName stays null.
                        String? 
                        company      = rdr.GetNullableString(19),
                        firstName    = rdr.GetNullableString(20) ?? rdr.GetString(5), // CUSTOMER.FNAME vs [ORDER].[NAME]
                        lastName     = rdr.GetNullableString(21),
                        emailAddress = rdr.GetNullableString(22);

                        // Null numbers are left out, so the list holds 0 to 4 entries in the order
                        // Home, Work, Fax, Mobile.
                        List<PhoneNumber> phones = new List<PhoneNumber>(4);
                        PhoneNumber? H = PhoneNumber.FromNullableString("Home"  , rdr.GetNullableString(23));
                        PhoneNumber? W = PhoneNumber.FromNullableString("Work"  , rdr.GetNullableString(24));
                        PhoneNumber? F = PhoneNumber.FromNullableString("Fax"   , rdr.GetNullableString(25));
                        PhoneNumber? M = PhoneNumber.FromNullableString("Mobile", rdr.GetNullableString(26));

                        if (H is not null) phones.Add(H);
                        if (W is not null) phones.Add(W);
                        if (F is not null) phones.Add(F);
                        if (M is not null) phones.Add(M);

                        // Arguments are positional, so their order must match the RepairOrder
                        // constructor exactly. The status argument is the queried status string,
                        // not the value in column 3.
                        RepairOrder item = new RepairOrder(
                            ro_id, protocol, roInvoice, status, dalrevoCustomerKey, firstName, lastName, dalrevoVehicleKey,
                            make, model, year, mileage, phones, customerKey,
                            null, null, null, createdAt, null, null, null, null, null, null, null,
                            null, company, emailAddress, null, licenseState, licenseTag, vin
                        );

                        ret.Add(item);
                    }

                    return ret;
                }
            }
        }

        #endregion

        #region IMultipleShopDataSource

        /// <summary>
        /// Throws ShopRequiredUserReadableException when no shop is set or the identifier is empty.
        /// Otherwise it returns a non-null identifier.
        /// </summary>
        public DalrevoIdentifier EnsureShop()
        {
            DalrevoIdentifier? shop = this.CurrentShopId;
            if (shop is null || shop.IsEmpty)
            {
                throw new ShopRequiredUserReadableException();
            }

            return shop;
        }

        /// <summary>This property may return <see langword="null"/>.</summary>
        public DalrevoIdentifier? CurrentShopId { get; set; }

        /// <summary>
        /// Needs no current shop, so it can be called before CurrentShopId is chosen.
        /// </summary>
        public Task<IReadOnlyList<Shop>> GetShopsAsync(CancellationToken cancellationToken)
        {
            return Task.FromResult(GetShops(this.ConnectionString));
        }

        /// <summary>
        /// Lists every STORE row sorted by name, with the kind left null.
        /// </summary>
        private static IReadOnlyList<Shop> GetShops(string connectionString)
        {
            using (AdsConnection cnn = new AdsConnection(connectionString))
            using (AdsCommand cmd = cnn.CreateCommand())
            {
                cnn.Open();

                cmd.CommandText = @"
SELECT
	[KEY],
	[NAME]
FROM
	STORE
ORDER BY
	[NAME]
";

                using (AdsDataReader rdr = cmd.ExecuteReader())
                {
                    List<Shop> ret = new List<Shop>();
                    while (rdr.Read())
                    {
                        String key  = rdr.GetString(0);
                        String name = rdr.GetString(1);
                        
                        Shop item = new Shop(
                            shopId: DalrevoIdentifier.FromText(key, false),
                            name  : name,
                            kind  : null
                        );

                        ret.Add(item);
                    }

                    return ret;
                }
            }
        }

        #endregion
    }
}
