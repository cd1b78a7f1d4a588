/*
 * Reads shops, repair order status values and repair orders from a SQL Server database for one
 * target system. Every read opens its own connection through sqlUtility with ConnectionString,
 * runs SQL taken from the matching query class and maps the rows into model objects. The status
 * and repair order reads filter by shop, so CurrentShopId must be set before they are called.
 * GetRepairOrdersAsync reads two result sets from one command: it first groups customer phone rows
 * by customer id, then converts each work order row using that lookup. The required table list and
 * the prototype config are static and shared with the discovery class.
 */
using Microsoft.Data.SqlClient;
using VelsaVel.Config;
using VelsaVel.Model;
using Meldanor.Utility;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace VelsaVel.Data.SqlServer.MimeRixEnterprise
{
    /// <summary>
    /// One instance serves all three interfaces: RepairOrders and Shops both return this same
    /// object, so they share ConnectionString and CurrentShopId.
    /// </summary>
    public sealed class MimeRixEnterpriseSqlDataSource : IDataSource, IRepairOrdersDataSource, IMultipleShopDataSource
    {
        public string Name { get { return DataResources.Data_MimeRixEnterpriseSql; } }
        public string WindowTitleName { get { return DataResources.Data_MimeRixEnterprise; } }

        public DatabaseType DatabaseType => DatabaseType.SqlServer;
        public TargetSystem TargetSystem => TargetSystem.MimeRixEnterpriseSql;
        public string ConnectionString { get; }
        public IRepairOrdersDataSource RepairOrders => this;
        public IMultipleShopDataSource Shops => this;


        private readonly ISqlServerUtilityService sqlUtility;

        public MimeRixEnterpriseSqlDataSource(
            ISqlServerUtilityService sqlUtility,
            SqlConnectionParams sqlParams
            )
        {
            this.sqlUtility = sqlUtility ??
                throw new ArgumentNullException(nameof(sqlUtility));

            if (sqlParams is null)
            {
                throw new ArgumentNullException(nameof(sqlParams));
            }

            this.ConnectionString = sqlParams.ConnectionString;
        }

        /// <summary>
        /// Nothing here validates the string, and a null becomes empty. A bad value only surfaces
        /// when a connection is opened or when TestDatabaseAsync passes it to the utility service.
        /// </summary>
        public MimeRixEnterpriseSqlDataSource(
            ISqlServerUtilityService sqlUtility,
            string potentiallyInvalidConnectionString      
            )
        {
            this.sqlUtility = sqlUtility ??
                throw new ArgumentNullException(nameof(sqlUtility));

            this.ConnectionString = potentiallyInvalidConnectionString ?? String.Empty; //We're allowed to set this to an invalid value; it's safer to normalize it to string.empty, though.
        }

        /// <summary>
        /// This is an explicit interface member, so it is reachable only through IDataSource, and
        /// it never supplies options.
        /// </summary>
        IDataSourceSignalRHttpRequestOptions? IDataSource.SignalRHttpRequestOptions => null;

        /// <summary>
        /// TestDatabaseAsync checks these four tables and GetConfigDefaultsAsync passes them on.
        /// MimeRixEnterpriseSqlDiscovery also returns this same array.
        /// </summary>
        internal static SqlTableName[] RequiredTables { get; } = SqlTableName.CreateArray("Customers", "Phones", "Vehicles", "WorkOrders");
        public Task<DatabaseTestResult> TestDatabaseAsync(CancellationToken cancellationToken) =>
            this.sqlUtility.TestSqlServerDatabaseAsync(this.ConnectionString, MimeRixEnterpriseSqlDataSource.RequiredTables, cancellationToken);

        /// <summary>
        /// Shared with MimeRixEnterpriseSqlDiscovery, so changing an argument here changes the
        /// defaults that discovery offers too.
        /// </summary>
        internal static DataSourceDefaultConfig PrototypeConfig { get; } = new DataSourceDefaultConfig(
            TargetSystem.MimeRixEnterpriseSql,
            false,
            null,
            null,
            null,
            null,
            null,
            null,
            null,
            null,
            null,
            null,
            null,
            null,
            true,
            true,
            true,
            false,
            true,
            true,
            true,
            false,
            false,
            null,
            null,
            null,
            null,
            null,
            null,
            null,
            null,
            null,
            null,
            null,
            null,
            null,
            null
            );
        /// <summary>
        /// The token and the networkDiscovery flag are passed through unchanged, along with the
        /// shared prototype config and the required tables.
        /// </summary>
        public Task<IReadOnlyList<DataSourceDefaultConfig>> GetConfigDefaultsAsync(long token, bool networkDiscovery, CancellationToken cancellationToken)
            => this.sqlUtility.GetSqlServerConfigDefaultsAsync(token, networkDiscovery, MimeRixEnterpriseSqlDataSource.PrototypeConfig, RequiredTables, cancellationToken);

        public async Task<IReadOnlyList<Shop>> GetShopsAsync(CancellationToken cancellationToken)
        {
            using SqlConnection conn = await this.sqlUtility.OpenNewConnectionAsync(this.ConnectionString, cancellationToken).ConfigureAwait(false);
            using SqlCommand cmd = conn.CreateCommand();
            cmd.CommandText = ShopsQuery.GetShopsSql();

            using SqlDataReader rdr = await cmd.ExecuteReaderAsync(cancellationToken).ConfigureAwait(false);
            List<Shop> ret = new List<Shop>();
            while (await rdr.ReadAsync(cancellationToken).ConfigureAwait(false))
            {
                DalrevoIdentifier id = DalrevoIdentifier.FromNumber(rdr.GetInt32(0));
                // A null name in column 1 is replaced with a placeholder built from the id's
                // string form, so every shop gets some label.
                string name = rdr.GetNullableString(1, "(Unnamed " + id + ")");
                ret.Add(new Shop(id, name, null));
            }

            return ret;
        }

        /// <summary>
        /// GetStatusValuesAsync and GetRepairOrdersAsync read this value on every call, so changing
        /// it redirects later queries to another shop.
        /// </summary>
        public DalrevoIdentifier? CurrentShopId { get; set; } //For multi-shop environments. This will be the number asked for.

        private int GetCurrentShopId()
        {
            if (this.CurrentShopId?.Number == null)
            {
                throw new ShopRequiredUserReadableException();
            }

            return this.CurrentShopId.Number.Value;
        }

        /// <summary>
        /// Stands in for a null status from the database. GetStatusValuesAsync produces it, and
        /// GetRepairOrdersAsync turns it back into a NULL parameter.
        /// </summary>
        internal const string STATUS_NULL = "(None)";
        public async Task<IReadOnlyList<RepairOrderStatus>> GetStatusValuesAsync(CancellationToken cancellationToken)
        {
            using SqlConnection conn = await this.sqlUtility.OpenNewConnectionAsync(this.ConnectionString, cancellationToken).ConfigureAwait(false);
            using SqlCommand cmd = conn.CreateCommand();

            cmd.CommandText = StatusValuesQuery.GetStatusValuesSql();
            cmd.Parameters.Add("@shopId", SqlDbType.Int).Value = this.GetCurrentShopId();

            using SqlDataReader rdr = await cmd.ExecuteReaderAsync(cancellationToken).ConfigureAwait(false);
            List<RepairOrderStatus> ret = new List<RepairOrderStatus>();
            while (await rdr.ReadAsync(cancellationToken).ConfigureAwait(false))
            {
                // A null status becomes "(None)" so it can be listed and chosen. Empty or
                // whitespace-only text is dropped by the check below.
                string txt = rdr.GetNullableString(0) ?? STATUS_NULL;
                int displayOrder = rdr.GetInt32(1);

                if (!String.IsNullOrWhiteSpace(txt))
                {
                    // The comparison is exact and case-sensitive, so only the text "Repair Order"
                    // is flagged as the default here.
                    ret.Add(RepairOrderStatus.FromHumanReadableDatabaseText(txt, displayOrder, isDefault: (txt == "Repair Order")));
                }
            }

            RepairOrderStatus.EnsureDefault(ret, "Repair Order");
            return ret;
        }

        /// <summary>
        /// No cache is kept, so this never returns rows; repair orders come only from
        /// GetRepairOrdersAsync.
        /// </summary>
        public IReadOnlyList<RepairOrder>? GetCachedRepairOrders(RepairOrderStatus status) => null;

        public async Task<IReadOnlyList<RepairOrder>> GetRepairOrdersAsync(RepairOrderStatus status, CancellationToken cancellationToken)
        {
            if (status == null)
            {
                throw new ArgumentNullException(nameof(status));
            }

            using SqlConnection conn = await this.sqlUtility.OpenNewConnectionAsync(this.ConnectionString, cancellationToken).ConfigureAwait(false);
            using SqlCommand cmd = conn.CreateCommand();

            cmd.CommandText = RepairOrdersQuery.GetRepairOrdersSql();
            cmd.Parameters.Add("@shopId", SqlDbType.Int).Value = this.GetCurrentShopId();
            // Either marker becomes DBNull, so the query receives SQL NULL for @status and the
            // "(None)" choice finds orders whose status is null.
            if (status.DatabaseIdentifier == MimeRixEnterpriseSqlDataSource.STATUS_NULL || status.DatabaseIdentifier == null)
            {
                cmd.Parameters.Add("@status", SqlDbType.VarChar).Value = DBNull.Value; //For "(None)" (a null from the database), we'll search for a null status.
            }
            else
            {
                cmd.Parameters.Add("@status", SqlDbType.VarChar).Value = status.DatabaseIdentifier;
            }

            using SqlDataReader rdr = await cmd.ExecuteReaderAsync(cancellationToken).ConfigureAwait(false);
            // The first result set holds customer phone rows, each read by column name.
            List<RepairOrders_0_Row> customerPhoneRows = await rdr.ReadListAsync(
                VelsaVel.Data.SqlServer.MimeRixEnterprise.RepairOrdersQuery.ReadRepairOrders_0_RowByColumnName,            
                cancellationToken
                ).ConfigureAwait(false);

            // If the batch returns only one result set, this throws instead of yielding an empty
            // order list.
            if (!await rdr.NextResultAsync(cancellationToken).ConfigureAwait(false))
            {
                throw new InvalidOperationException("Couldn't read second result-set.");
            }

            List<RepairOrders_1_Row> rows = await rdr.ReadListAsync(
                VelsaVel.Data.SqlServer.MimeRixEnterprise.RepairOrdersQuery.ReadRepairOrders_1_RowByColumnName,            
                cancellationToken
            ).ConfigureAwait(false);

            // Builds a map from customer id to phones. Rows whose PhoneNumber is not set, or whose
            // FromNullableString result is null, are skipped. Grouping keeps row order within each
            // customer. Example: rows (5, "555-1"), (5, unset) and (9, "555-2") give {5: [555-1],
            // 9: [555-2]}. Because keys come from groups, ToDictionary never sees a duplicate.
            var phonesByCustomerId = (
                    from r in customerPhoneRows
                    where r.PhoneNumber.IsSet()
                    let tuple = (CustomerId: r.CustomerId, Phone: PhoneNumber.FromNullableString(r.PhoneDescription, r.PhoneNumber))
                    where tuple.Phone != null
                    group tuple.Phone by tuple.CustomerId into grp
                    select (Key: grp.Key, Value: (IReadOnlyList<PhoneNumber>)grp.ToList())
                )
                .ToDictionary(t => t.Key, t => t.Value);

            // Every work order row gets the same map, so orders for one customer share that
            // customer's phone list.
            return rows.Select(r => r.ToRepairOrder(phonesByCustomerId)).ToList();
        }
    }
}
