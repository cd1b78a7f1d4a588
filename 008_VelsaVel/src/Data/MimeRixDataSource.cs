/*
 * Reads repair orders and their status values from a Firebird database, joining repair order
 * headers with customer and vehicle rows, and can check that the expected tables exist. Each async
 * method builds its connection string through GetConnectionString, opens its own connection, runs
 * one query and disposes everything before returning, so the only shared state is the
 * ConnectionString property. GetStatusValuesAsync lists the distinct status texts with their row
 * counts, and GetRepairOrdersAsync filters headers by the DatabaseIdentifier of the status it
 * receives. Of the optional sub-sources, only RepairOrders is provided; DueItems, Shops and the
 * SignalR options return null.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using FirebirdSql.Data.FirebirdClient;
using VelsaVel.Config;
using VelsaVel.Model;
using Meldanor.Utility;

namespace VelsaVel.Data
{
    /// <summary>
    /// Serves as both the general data source and its own repair order source, which is why
    /// RepairOrders returns this instance.
    /// </summary>
    public class MimeRixDataSource : IDataSource, IRepairOrdersDataSource
    {
        /// <summary>
        /// Default credentials that GetConnectionString applies only when the configured connection
        /// string names no user.
        /// </summary>
        public static string MimeRixUserName { get; } = "tracs";
        public static string MimeRixPassword { get; } = "<mimerix-password>";

        public string Name => DataResources.Data_MimeRix;
        public string WindowTitleName => DataResources.Data_MimeRix;
        public DatabaseType DatabaseType => DatabaseType.Firebird;
        public TargetSystem TargetSystem => TargetSystem.MimeRix;
        /// <summary>
        /// Read afresh on every query, so a change takes effect on the next call.
        /// </summary>
        public string ConnectionString { get; set; }

        public IDueItemsDataSource DueItems
        {
            get { return null; }
        }

        public IRepairOrdersDataSource RepairOrders
        {
            get { return this; }
        }

        public IMultipleShopDataSource Shops
        {
            get { return null; }
        }

        IDataSourceSignalRHttpRequestOptions IDataSource.SignalRHttpRequestOptions => null;

        /// <summary>
        /// The configured connection string, with the fixed MimeRix credentials where it names no user.
        /// </summary>
        private string GetConnectionString()
        {
            // For example, a string naming only a data source and database gains User and Password
            // from the static properties, while one that already names a user keeps its own
            // password, even an absent one.
            var csb = new FbConnectionStringBuilder(this.ConnectionString);
            if (string.IsNullOrWhiteSpace(csb.UserID))
            {
                csb.UserID = MimeRixUserName;
                csb.Password = MimeRixPassword;
            }

            return csb.ToString();
        }

        /// <summary>
        /// The token, discovery flag and cancellation token are not used; the same factory default
        /// is always returned as an already completed task.
        /// </summary>
        public Task<IReadOnlyList<DataSourceDefaultConfig>> GetConfigDefaultsAsync(long token, bool networkDiscovery, CancellationToken cancellationToken)
        {
            // Default configuration is typically only returned for data sources that can automatically
            // spawn a database server, or that can automatically find a local or unique database file.
            return DataSourceUtility.CreateDefaultConfigResultAsTask(DataSourceFactory.GetDefaultConfig(TargetSystem.MimeRix));
        }

        /// <summary>
        /// No orders are cached here, so this always returns null and callers must use
        /// GetRepairOrdersAsync.
        /// </summary>
        public IReadOnlyList<RepairOrder> GetCachedRepairOrders(RepairOrderStatus status)
        {
            return null;
        }

        /// <summary>
        /// TestDatabaseAsync compares the table count it finds against this array's length and
        /// lists these names in its error messages.
        /// </summary>
        private static readonly string[] _requiredTables = new[] { "CUSTOMER", "ROH", "VEH" };

        public async Task<IReadOnlyList<RepairOrder>> GetRepairOrdersAsync(RepairOrderStatus status, CancellationToken cancellationToken)
        {
            // Checked before any connection is opened, since the status's DatabaseIdentifier
            // becomes the query parameter.
            if (status == null)
            {
                throw new ArgumentNullException(nameof(status));
            }

            using (FbConnection c = new FbConnection(this.GetConnectionString()))
            {
                using (FbCommand cmd = c.CreateCommand())
                {
                    await c.OpenAsync(cancellationToken).ConfigureAwait(false);

                    cmd.CommandText = @"
SELECT
	ROH.ROID,			--  0 integer NOT NULL - all other columns are nullable
	ROH.ROSTATUS,		--  1 varchar(12)
	CUSTOMER.CUSTNAME,	--  2 varchar(110) - concatenation of '{lastName}, {firstName}' or repeat of {company}, but sometimes contains values absent in lastName/firstName/company, e.g. 'Cash customer'. No NULL values are observed.
	CUSTOMER.FIRSTNAME,	--  3 varchar(30)
	CUSTOMER.LASTNAME,	--  4 varchar(30)
	CUSTOMER.COMPANY,	--  5 varchar(50) - no need to use this as it appears in CustName anyway
	CUSTOMER.EMAIL,		--  6 varchar(100)
	VEH.MAKE,			--  7 varchar(50)
	VEH.MODEL,			--  8 varchar(75)
	VEH.MODELYEAR,		--  9 smallint
	ROH.ODOMETERIN,		-- 10 integer
	VEH.LICENSENUM,		-- 11 varchar(10)
	VEH.VIN,            -- 12 varchar(18),
	ROH.PROMISEDDATE,   -- 13 timestamp - is NULLable, but no NULL values have been observed.

	-- Phone numbers:
	CUSTOMER.CONTACTNAME,  -- 14 varchar(30)
	CUSTOMER.CONTACTPHONE, -- 15 varchar(14)
	CUSTOMER.DAYNUM,	   -- 16 varchar(25)
	CUSTOMER.EVENINGNUM,   -- 17 varchar(25)
	CUSTOMER.FAXNUM,	   -- 18 varchar(25)
	CUSTOMER.CELLNUM,	   -- 19 varchar(25)
	CUSTOMER.ALTPHONE1,	   -- 20 varchar(25)
	CUSTOMER.ALTPHONE2,    -- 21 varchar(25)
	ROH.CONTACTNAME,       -- 22 varchar(30),
	ROH.CONTACTPHONE       -- 23 varchar(14)
FROM
	ROH
	INNER JOIN CUSTOMER ON ROH.CUSTID = CUSTOMER.CUSTID
	LEFT JOIN VEH ON ROH.VEHID = VEH.VEHID AND ROH.CUSTID = VEH.CUSTID
WHERE
	ROH.ROSTATUS = @status
ORDER BY
	ROH.ROID DESC
";

                    // Matches ROH.ROSTATUS exactly, so the status must carry the same text that
                    // GetStatusValuesAsync read from that column.
                    cmd.Parameters.Add("@status", FbDbType.VarChar).Value = status.DatabaseIdentifier;

                    using (FbDataReader rdr = (FbDataReader)await cmd.ExecuteReaderAsync(cancellationToken).ConfigureAwait(false))
                    {
                        var ret = new List<RepairOrder>();

                        // Rows come newest ROID first, and the list keeps that order.
                        while (await rdr.ReadAsync(cancellationToken).ConfigureAwait(false))
                        {
                            var customerName = rdr.GetNullableString(2);
                            var customerFirstName = rdr.GetNullableString(3);
                            var customerLastName = rdr.GetNullableString(4);
                            var customerCompany = rdr.GetNullableString(5);
                            // When FIRSTNAME is null the whole CUSTNAME stands in; for example a
                            // name of 'Cash customer' becomes the first name while the last name
                            // stays null.
                            if (customerFirstName == null)
                            {
                                customerFirstName = customerName;
                            }

                            // ROID is the only non-nullable column, so it is read without a null
                            // check; the one identifier serves as both primary key and order
                            // number, with a fixed prefix on the key.
                            var rawRoid = rdr.GetInt32(0);
                            var dalrevoId = DalrevoIdentifier.FromNumber(rawRoid);
                            // Names and business stay null when absent, but the other text fields
                            // fall back to an empty string; appointment time and mileage remain
                            // nullable.
                            var rot = new RepairOrderTemp()
                            {
                                PrimaryKeyPrefix = "NAPA/",
                                PrimaryKey = dalrevoId,
                                RepairOrderNumber = dalrevoId,
                                AppointmentAt = rdr.GetNullableDateTime(13),

                                Status = rdr.GetNullableString(1) ?? "",
                                CustomerFirstName = customerFirstName,
                                CustomerLastName = customerLastName,
                                CustomerBusiness = customerCompany,
                                CustomerEmail = rdr.GetNullableString(6) ?? "",
                                VehicleMake = rdr.GetNullableString(7) ?? "",
                                VehicleModel = rdr.GetNullableString(8) ?? "",
                                VehicleYear = RepairOrder.GetVehicleYear((int?)rdr.GetNullableInt16(9)),
                                VehicleMileage = rdr.GetNullableInt32(10),
                                VehiclePlate = rdr.GetNullableString(11) ?? "",
                                VehicleVin = rdr.GetNullableString(12) ?? "",
                            };

                            // A blank customer contact name is labelled "Customer" so the main
                            // number still gets a label.
                            var customerMainPhoneName = rdr.GetNullableString(14);
                            var customerMainPhoneValue = rdr.GetNullableString(15);
                            if (string.IsNullOrWhiteSpace(customerMainPhoneName)) { customerMainPhoneName = "Customer"; }
                            // Eight phone entries are added for every order in a fixed order,
                            // whatever their values: main, Day, Evening, Fax, Cell, Alt 1, Alt 2,
                            // then the order's own contact.
                            rot.CustomerPhones.Add(PhoneNumber.FromNullableString(customerMainPhoneName, customerMainPhoneValue));

                            rot.CustomerPhones.Add(PhoneNumber.FromNullableString("Day",     rdr.GetNullableString(16)));
                            rot.CustomerPhones.Add(PhoneNumber.FromNullableString("Evening", rdr.GetNullableString(17)));
                            rot.CustomerPhones.Add(PhoneNumber.FromNullableString("Fax",     rdr.GetNullableString(18)));
                            rot.CustomerPhones.Add(PhoneNumber.FromNullableString("Cell",    rdr.GetNullableString(19)));
                            rot.CustomerPhones.Add(PhoneNumber.FromNullableString("Alt 1",   rdr.GetNullableString(20)));
                            rot.CustomerPhones.Add(PhoneNumber.FromNullableString("Alt 2",   rdr.GetNullableString(21)));

                            // This contact comes from the repair order header rather than the
                            // customer, and is labelled "Contact" when its name is blank.
                            var contactName = rdr.GetNullableString(22);
                            var contactValue = rdr.GetNullableString(23);
                            if (string.IsNullOrWhiteSpace(contactName)) { contactName = "Contact"; }
                            rot.CustomerPhones.Add(PhoneNumber.FromNullableString(contactName, contactValue));

                            // The mutable builder is turned into the immutable order that callers
                            // receive.
                            ret.Add(rot.ToImmutable());
                        }

                        return ret;
                    }
                }
            }
        }

        /// <summary>
        /// Groups all headers by status so each status carries how many orders have it, sorted by
        /// status text.
        /// </summary>
        public async Task<IReadOnlyList<RepairOrderStatus>> GetStatusValuesAsync(CancellationToken cancellationToken)
        {
            using (FbConnection c = new FbConnection(this.GetConnectionString()))
            {
                using (FbCommand cmd = c.CreateCommand())
                {
                    await c.OpenAsync(cancellationToken).ConfigureAwait(false);

                    cmd.CommandText = @"
SELECT
	ROH.ROSTATUS,
	COUNT(*)
FROM
	ROH
GROUP BY
	ROH.ROSTATUS
ORDER BY
	ROH.ROSTATUS
";

                    using (FbDataReader rdr = (FbDataReader)await cmd.ExecuteReaderAsync(cancellationToken).ConfigureAwait(false))
                    {
                        var ret = new List<RepairOrderStatus>();
                        while (await rdr.ReadAsync(cancellationToken).ConfigureAwait(false))
                        {
                            var dbVal = rdr.GetNullableString(0);
                            var count = rdr.GetInt32(1);

                            // Null or blank statuses are dropped along with their counts, since
                            // they cannot serve as a filter value.
                            if (string.IsNullOrWhiteSpace(dbVal)) { continue; }

                            // Only the exact, case-sensitive text "Repair Order" is flagged as the
                            // default.
                            ret.Add(RepairOrderStatus.FromHumanReadableDatabaseText(dbVal, count, isDefault: dbVal == "Repair Order"));
                        }

                        // Runs after the loop with the same text, so it sees the list even when no
                        // row carried that status.
                        RepairOrderStatus.EnsureDefault(ret, "Repair Order");

                        return ret;
                    }
                }
            }
        }

        /// <summary>
        /// Counts the non-system tables named ROH, VEH and CUSTOMER in the Firebird system
        /// catalogue to confirm the expected schema.
        /// </summary>
        public async Task<DatabaseTestResult> TestDatabaseAsync(CancellationToken cancellationToken)
        {
            using FbConnection c = new FbConnection(this.GetConnectionString());
            using FbCommand cmd = c.CreateCommand();
            await c.OpenAsync(cancellationToken).ConfigureAwait(false);

            cmd.CommandText = @"
SELECT
	COUNT(*)
FROM
	rdb$relations
WHERE
	(
		rdb$system_flag IS NULL
		OR
		rdb$system_flag = 0
	)
	AND
	rdb$relation_name IN ( 'ROH', 'VEH', 'CUSTOMER' )
";
            // Firebird 3 returns COUNT(*) as a BIGINT, so the scalar is converted rather than unboxed.
            var numFoundTables = Convert.ToInt32(await cmd.ExecuteScalarAsync(cancellationToken).ConfigureAwait(false));
            // A count below three means at least one required table is missing, for example two
            // when VEH is absent.
            if (numFoundTables < _requiredTables.Length)
            {
                return new DatabaseTestResult(DataResources.Utility_Test_TablesDoNotExist.FormatCurrent(LocalizationUtility.CommaList(_requiredTables)));
            }
            else if (numFoundTables > _requiredTables.Length)
            {
                return new DatabaseTestResult(DataResources.Utility_Test_TooManyTablesExist.FormatCurrent(LocalizationUtility.CommaList(_requiredTables)));
            }

            // Exactly three matching tables is the only case that reaches success.
            return DatabaseTestResult.Success;
        }
    }
}
