/*
 * Reads shops, repair-order status values and repair orders from a SQL Server database. Each query
 * opens its own SqlConnection and lets MimeRixEnterpriseSql fill in the command. Status and
 * repair-order queries are limited to CurrentShopId, and they throw if no shop with a numeric
 * Number is set. Repair orders come from one command that returns two result sets: phone rows
 * first, then work-order rows, which are joined by customer id. Config defaults and database tests
 * are handed to SqlServerUtility together with this source's fixed default config and
 * required-table list.
 */
using VelsaVel.Config;
using VelsaVel.Model;
using VelsaVel.Services;
using Meldanor.Utility;
using Meldanor.Utility.Linq.Objects;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace VelsaVel.Data
    {
    /// <summary>
    /// Main data source for DALREVO connector that gets data from NapaTrac's Enterprise Edition (client-server) SQL Server database.
    /// </summary>
    public class MimeRixEnterpriseSqlDataSource : IDataSource, IRepairOrdersDataSource,
        IMultipleShopDataSource
        {
        /// <inheritdoc />
        public string Name => DataResources.Data_MimeRixEnterpriseSql;

        /// <inheritdoc />
        public string WindowTitleName => DataResources.Data_MimeRixEnterprise;

        /// <inheritdoc />
        public DatabaseType DatabaseType => DatabaseType.SqlServer;

        /// <inheritdoc />
        public TargetSystem TargetSystem => TargetSystem.MimeRixEnterpriseSql;

        /// <inheritdoc />
        public string ConnectionString { get; set; }

        /// <inheritdoc />
        public IDueItemsDataSource DueItems => null;

        /// <inheritdoc />
        public IRepairOrdersDataSource RepairOrders => this;

        /// <inheritdoc />
        public IMultipleShopDataSource Shops => this;

        /// <inheritdoc />
        public Task<IReadOnlyList<DataSourceDefaultConfig>> GetConfigDefaultsAsync(long token, bool networkDiscovery,
            CancellationToken cancellationToken)
            {
            // This passes this source's static default configuration and required table names to
            // the shared SQL Server helper, which does all the work.
            return SqlServerUtility.GetSqlServerConfigDefaultsAsync(token, networkDiscovery, _defaultConfig,
                _requiredTables, cancellationToken);
            }

        /// <inheritdoc />
        public Task<DatabaseTestResult> TestDatabaseAsync(CancellationToken cancellationToken)
            {
            // The test runs against whatever connection string is current, using the same
            // required-table list that the config defaults use.
            return SqlServerUtility.TestDatabaseAsync(this.GetConnectionString(), _requiredTables, cancellationToken);
            }

        /// <inheritdoc />
        public async Task<IList<Shop>> GetShopsAsync(CancellationToken cancellationToken)
            {
            using (var c = new SqlConnection(this.GetConnectionString()))
            using (var cmd = c.CreateCommand())
                {
                await c.OpenAsync(cancellationToken).ConfigureAwait(false);
                // The helper only prepares the command; the loop below expects column 0 to be an
                // int shop number and column 1 to be a nullable name.
                MimeRixEnterpriseSql.GetShops(cmd);
                using (var rdr = await cmd.ExecuteReaderAsync(cancellationToken).ConfigureAwait(false))
                    {
                    var ret = new List<Shop>();
                    while (await rdr.ReadAsync(cancellationToken).ConfigureAwait(false))
                        {
                        var number = new DalrevoIdentifier(rdr.GetInt32(0));
                        // A shop with a null name still gets a label, built from the identifier's
                        // string form, so no Shop is created with a null name.
                        string name = rdr.GetNullableString(1, "(Unnamed " + number + ")");
                        ret.Add(new Shop(number, name));
                        }
                    return ret;
                    }
                }
            }

        /// <inheritdoc />
        public DalrevoIdentifier CurrentShopId { get; set; }

        /// <summary>
        /// This is shared by the status and repair-order queries. It throws
        /// ShopRequiredUserReadableException both when no shop is selected and when the selected
        /// identifier has no numeric Number.
        /// </summary>
        private int GetCurrentShopId()
            {
            if (CurrentShopId?.Number == null)
                throw new ShopRequiredUserReadableException();
            // ReSharper disable once PossibleInvalidOperationException -- Checked above
            return CurrentShopId.Number.Value;
            }

        /// <inheritdoc />
        public async Task<IList<RepairOrderStatus>> GetStatusValuesAsync(CancellationToken cancellationToken)
            {
            using (var c = new SqlConnection(this.GetConnectionString()))
            using (var cmd = c.CreateCommand())
                {
                await c.OpenAsync(cancellationToken).ConfigureAwait(false);
                MimeRixEnterpriseSql.GetStatusValues(cmd, this.GetCurrentShopId());
                using (var rdr = await cmd.ExecuteReaderAsync(cancellationToken).ConfigureAwait(false))
                    {
                    var ret = new List<RepairOrderStatus>();
                    while (await rdr.ReadAsync(cancellationToken).ConfigureAwait(false))
                        {
                        // A null status text becomes "(None)" so that it passes the whitespace
                        // check. Only empty or whitespace-only texts are dropped.
                        string text = rdr.GetNullableString(0) ?? "(None)";
                        int id = rdr.GetInt32(1);
                        // A status is flagged as the default only when its text matches "Repair
                        // Order" exactly, case included.
                        if (!string.IsNullOrWhiteSpace(text))
                            ret.Add(RepairOrderStatus.FromHumanReadableDatabaseText(text, id,
                                isDefaultStatus: text == "Repair Order"));
                        }
                    // This runs after every row has been read, so it also covers the cases where
                    // no row was named "Repair Order" or the query returned no rows at all.
                    RepairOrderStatus.EnsureDefault(ret, "Repair Order");
                    return ret;
                    }
                }
            }

        /// <inheritdoc />
        public IList<RepairOrder> GetCachedRepairOrders(RepairOrderStatus status)
            {
            // We do not cache repair orders
            return null;
            }

        /// <inheritdoc />
        public async Task<IList<RepairOrder>> GetRepairOrdersAsync(RepairOrderStatus status,
            CancellationToken cancellationToken)
            {
            using (var c = new SqlConnection(this.GetConnectionString()))
            using (var cmd = c.CreateCommand())
                {
                await c.OpenAsync(cancellationToken).ConfigureAwait(false);
                // The command is scoped to the current shop and the chosen status's database id.
                // The reader below depends on it returning phone rows first and work orders
                // second.
                MimeRixEnterpriseSql.GetWorkOrdersAndPhoneNumbers(cmd, this.GetCurrentShopId(),
                    status.DatabaseIdentifier);
                using (var rdr = await cmd.ExecuteReaderAsync(cancellationToken).ConfigureAwait(false))
                    return await GetRepairOrdersInternalAsync(rdr, cancellationToken).ConfigureAwait(false);
                }
            }

        /// <summary>
        /// The reader must be positioned before its first result set. Phones are read into a
        /// dictionary keyed by customer id, then the method moves to the second set. If there is no
        /// second set, it throws InvalidOperationException.
        /// </summary>
        private static async Task<List<RepairOrder>> GetRepairOrdersInternalAsync(
            SqlDataReader rdr,
            CancellationToken cancellationToken)
            {
            // First collect all phone numbers
            var customerPhoneNumbers = new Dictionary<int, List<PhoneNumber>>();
            // Phone rows use these columns: 0 is the customer id, 1 the phone type and 2 the
            // number.
            while (await rdr.ReadAsync(cancellationToken).ConfigureAwait(false))
                {
                int customerId = rdr.GetInt32(0);
                string phoneType = rdr.GetNullableString(1);
                string number = rdr.GetNullableString(2);
                rdr.GetBoolean(3);
                var phoneNumber = PhoneNumber.FromNullableString(phoneType, number);
                // FromNullableString can return null, and those results are skipped. A customer
                // with several phone rows collects them all in one inner list.
                if (phoneNumber != null)
                    customerPhoneNumbers.AddToInnerList(customerId, phoneNumber);
                }

            // Now collect all repair orders
            if (!await rdr.NextResultAsync(cancellationToken).ConfigureAwait(false))
                throw new InvalidOperationException("Only 1 result set in query results.");
            var ret = new List<RepairOrder>();
            while (await rdr.ReadAsync(cancellationToken).ConfigureAwait(false))
                {
                // Years below 1900 become null; for example, 0 gives null and 2015 is kept.
                int vehicleYear = rdr.GetInt32(18);
                // A null odometer is treated as 0, which the mileage rule below then turns into
                // null.
                double odometerNotRounded = rdr.GetNullableDouble(22) ?? 0;
                int customerId = rdr.GetInt32(11);
                // A fresh list is needed because the cell and work phones are appended to it.
                // Adding them to the dictionary's list would change the phones of every later
                // order for the same customer.
                var phones = new List<PhoneNumber>();
                if (customerPhoneNumbers.TryGetValue(customerId, out List<PhoneNumber> c))
                    phones.AddRange(c);
                // The order's phones end up in this sequence: the phone-table entries, then the
                // cell phone, then the work phone. Duplicates are not removed.
                string cellPhoneType = rdr.GetNullableString(23);
                string cellPhoneNumber = rdr.GetNullableString(24);
                var cellPhone = PhoneNumber.FromNullableString(cellPhoneType, cellPhoneNumber);
                if (cellPhone != null)
                    phones.Add(cellPhone);
                string workPhoneType = rdr.GetNullableString(25);
                string workPhoneNumber = rdr.GetNullableString(26);
                var workPhone = PhoneNumber.FromNullableString(workPhoneType, workPhoneNumber);
                if (workPhone != null)
                    phones.Add(workPhone);
                // Mileage below 1 becomes null; otherwise it is floored, so 12345.9 gives 12345. A
                // value above int.MaxValue makes Convert.ToInt32 throw OverflowException.
                var repairOrderTemp = new RepairOrderTemp
                {
                    PrimaryKey = new DalrevoIdentifier(rdr.GetInt32(0)),
                    PrimaryKeyPrefix = "NapaEnterprise/",
                    RepairOrderNumber = new DalrevoIdentifier(rdr.GetInt32(1)),
                    AppointmentAt = rdr.GetNullableDateTime(9),
                    Status = rdr.GetNullableString(2, "(None)"),
                    CustomerId = new DalrevoIdentifier(customerId),
                    CustomerBusiness = rdr.GetNullableString(12),
                    CustomerFirstName = rdr.GetNullableString(13),
                    CustomerLastName = rdr.GetNullableString(14),
                    CustomerEmail = rdr.GetNullableString(15),
                    VehicleMake = rdr.GetNullableString(16),
                    VehicleModel = rdr.GetNullableString(17),
                    VehicleYear = vehicleYear >= 1900 ? vehicleYear : (int?)null,
                    VehiclePlateIssuer = rdr.GetNullableString(19),
                    VehiclePlate = rdr.GetNullableString(20),
                    VehicleVin = rdr.GetNullableString(21),
                    VehicleMileage = odometerNotRounded < 1
                        ? (int?)null
                        : Convert.ToInt32(Math.Floor(odometerNotRounded)),
                    CustomerPhones = phones
                };
                // The mutable temporary object is only used to gather the fields; the list holds
                // the immutable RepairOrder.
                ret.Add(repairOrderTemp.ToImmutable());
                }
            return ret;
            }

        /// <summary>
        /// Only the target system and the first flag (false) are set. Every other option is left
        /// null.
        /// </summary>
        private static readonly DataSourceDefaultConfig _defaultConfig = new DataSourceDefaultConfig(
            TargetSystem.MimeRixEnterpriseSql, false, (bool?)null, (bool?)null, (int?)null, (string)null,
            (bool?)null, (int?)null, (PhoneLinkMode?)null, (string)null, (string)null, (bool?)null, (bool?)null,
            (bool?)null, (bool?)null, (bool?)null, (bool?)null, (bool?)null, (bool?)null, (string)null,
            (string)null, (bool?)null, (bool?)null, (string)null);

        /// <summary>
        /// These four tables are used both for config defaults and for the database test.
        /// </summary>
        private static readonly SqlTableName[] _requiredTables =
            SqlTableName.CreateArray(new[] { "Customers", "Phones", "Vehicles", "WorkOrders" });
        }
    }
