/*
 * Serves repair orders and status counts from Traction's dBase files in one data folder. Each
 * public call re-parses the connection string and checks that the three table files exist before
 * reading. It then opens each file it needs afresh and reads every row into memory. Orders are
 * filtered by their one-character status after reading, and customer and vehicle rows are joined
 * to them by key through dictionaries. All work runs synchronously, and the returned tasks are
 * already complete.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Dbf;
using VelsaVel.Config;
using VelsaVel.Data.Common.FreedomsoftTraction;
using VelsaVel.Model;

namespace VelsaVel.Data.XBase.FreedomsoftTraction
{
    /// <summary>
    /// Reads Traction's repair orders straight from its dBase files: ORDER, CUSTOMER and VEHICLE
    /// (.DBF) in the data folder that the connection string names. The files hold one shop.
    /// </summary>
    public sealed class TractionDataSource : IDataSource, IRepairOrdersDataSource
    {
        /// <summary>
        /// Tables that must all exist in the data folder; a missing one fails the call before any
        /// file is opened.
        /// </summary>
        private static readonly string[] _requiredTables = { "ORDER", "CUSTOMER", "VEHICLE" };

        // Traction's files carry Clipper's code page mark, which names no code page, so they are
        // read as code page 1252 (see TractionReaders).
        private static readonly Encoding _encoding = Encoding.GetEncoding(1252);

        /// <summary>
        /// Only null is refused here; the string is parsed on each later call, so a bad one
        /// surfaces there.
        /// </summary>
        public TractionDataSource(string connectionString)
        {
            ConnectionString = connectionString ?? throw new ArgumentNullException(nameof(connectionString));
        }

        public string Name => DataResources.Data_Traction;
        public string WindowTitleName => DataResources.Data_Traction_Title;
        public DatabaseType DatabaseType => DatabaseType.XBase;
        public TargetSystem TargetSystem => TargetSystem.Traction;
        public string ConnectionString { get; }
        public IRepairOrdersDataSource RepairOrders => this;
        public IMultipleShopDataSource Shops => null;
        IDataSourceSignalRHttpRequestOptions? IDataSource.SignalRHttpRequestOptions => null;

        internal static DataSourceDefaultConfig PrototypeConfig { get; } = new DataSourceDefaultConfig(TargetSystem.Traction);

        public Task<IReadOnlyList<RepairOrderStatus>> GetStatusValuesAsync(CancellationToken cancellationToken)
        {
            // Groups every order by its status character and lists the groups in character order,
            // each with its count; the character is cast to TractionRepairOrderStatus.
            List<RepairOrderStatus> ret = ReadTable(GetDataDirectory(), "ORDER", TractionOrder.ReadRepairOrder)
                .GroupBy(o => o.Status)
                .OrderBy(g => g.Key)
                .Select(g => TractionUtility.CreateROStatus((TractionRepairOrderStatus)g.Key, g.Count()))
                .ToList();

            // Open is the default status, so it is listed even when no order has it.
            RepairOrderStatus.EnsureDefault(ret, TractionUtility.CreateROStatus(TractionRepairOrderStatus.Open, 0));

            return Task.FromResult<IReadOnlyList<RepairOrderStatus>>(ret);
        }

        /// <summary>Nothing is cached here, so callers always fall through to GetRepairOrdersAsync.</summary>
        public IReadOnlyList<RepairOrder> GetCachedRepairOrders(RepairOrderStatus status) => null;

        public Task<IReadOnlyList<RepairOrder>> GetRepairOrdersAsync(RepairOrderStatus status, CancellationToken cancellationToken)
        {
            if (status is null) throw new ArgumentNullException(nameof(status));

            return Task.FromResult(GetRepairOrders(GetDataDirectory(), TractionUtility.GetStatus(status.DatabaseIdentifier)));
        }

        /// <summary>Reads the open orders, so a folder whose files cannot be read fails here.</summary>
        public Task<DatabaseTestResult> TestDatabaseAsync(CancellationToken cancellationToken)
        {
            try
            {
                // GetDataDirectory runs inside the try, so a bad connection string or missing
                // files give a failed result instead of an exception.
                GetRepairOrders(GetDataDirectory(), TractionRepairOrderStatus.Open);
                return Task.FromResult(DatabaseTestResult.Success);
            }
            catch (UserReadableException ex)
            {
                // These messages are already written for the user and are passed on as they are.
                return Task.FromResult(new DatabaseTestResult(ex.Message, ex));
            }
            catch (Exception ex) when (ex is IOException || ex is InvalidDataException || ex is ArgumentException || ex is UnauthorizedAccessException)
            {
                // File and format errors get a generic message with the exception attached; any
                // other exception type is not caught and reaches the caller.
                return Task.FromResult(new DatabaseTestResult(DataResources.Data_Traction_Error_TestDatabase_GetRepairOrders_Exception, ex));
            }
        }

        private static IReadOnlyList<RepairOrder> GetRepairOrders(string dataDirectory, TractionRepairOrderStatus status)
        {
            // The whole ORDER table is read and then filtered by the status character, so the
            // reading cost does not depend on how many orders match.
            List<TractionOrder> orders = ReadTable(dataDirectory, "ORDER", TractionOrder.ReadRepairOrder).Where(o => o.Status == (char)status).ToList();

            // Later rows win where a key repeats.
            Dictionary<DalrevoIdentifier, TractionCustomer> customers = new Dictionary<DalrevoIdentifier, TractionCustomer>();
            // The CUSTOMER and VEHICLE tables are read in full even when no order matches.
            foreach (TractionCustomer c in ReadTable(dataDirectory, "CUSTOMER", TractionCustomer.Read)) customers[c.Key] = c;

            Dictionary<DalrevoIdentifier, TractionVehicle> vehicles = new Dictionary<DalrevoIdentifier, TractionVehicle>();
            foreach (TractionVehicle v in ReadTable(dataDirectory, "VEHICLE", TractionVehicle.Read)) vehicles[v.Key] = v;

            List<RepairOrder> ret = new List<RepairOrder>(orders.Count);
            foreach (TractionOrder o in orders)
            {
                // A key with no row leaves the variable null, and the order is still listed with
                // its own copies of the fields.
                customers.TryGetValue(o.CustomerKey, out TractionCustomer? customer);
                vehicles.TryGetValue(o.VehKey, out TractionVehicle? vehicle);

                // The CUSTOMER and VEHICLE rows are preferred; the copies on the order fill in
                // where they are missing, and the order's NAME stands in for a missing first name.
                PhoneNumber?[] phones = { customer?.PhoneHome, customer?.PhoneWork, customer?.PhoneFax, customer?.PhoneMobile };

                // Phones stay in the order home, work, fax, mobile, with missing ones dropped, and
                // with no customer row the list is empty. Last name, business, email, plate state
                // and VIN come only from the customer and vehicle rows. The plate comes only from
                // the order, and the order's Invoice fills both the repair order number and the
                // invoice number.
                ret.Add(new RepairOrder(
                    primaryKey: o.Key,
                    primaryKeyPrefix: "Traction/",
                    repairOrderNumber: o.Invoice,
                    status: ((char)status).ToString(),
                    customerId: o.CustomerKey,
                    customerFirstName: customer?.FirstName ?? o.CustomerName,
                    customerLastName: customer?.LastName,
                    vehicleId: o.VehKey,
                    vehicleMake: vehicle?.Make ?? o.VehMake,
                    vehicleModel: vehicle?.Model ?? o.VehModel,
                    vehicleYear: vehicle?.Year ?? o.VehYear,
                    vehicleMileage: vehicle?.Miles ?? o.VehOdo,
                    customerPhones: phones.Where(p => p is not null).ToList()!,
                    invoiceNumber: o.Invoice,
                    dateCreated: o.DateAdded,
                    customerBusiness: customer?.Company,
                    customerEmail: customer?.Email,
                    vehiclePlateIssuer: vehicle?.State,
                    vehiclePlate: o.VehTag,
                    vehicleVin: vehicle?.Vin));
            }

            return ret;
        }

        /// <summary>The data folder, once the connection string and the folder's files are checked.</summary>
        private string GetDataDirectory()
        {
            // If the connection string cannot be parsed, the parser's error text is thrown as a
            // UserReadableException.
            XBaseConnectionParameters parameters = XBaseConnectionParameters.Parse(ConnectionString)
                .Match(p => p, error => throw new UserReadableException(error));

            string dataDirectory = parameters.DataDirectory.FullName;
            // Each table is looked up as its name plus ".DBF" in the folder; one missing file is
            // enough to throw.
            if (_requiredTables.Any(table => !File.Exists(GetTablePath(dataDirectory, table))))
            {
                throw new UserReadableException(DataResources.Data_Traction_Error_DbfFilesMissing);
            }

            return dataDirectory;
        }

        private static string GetTablePath(string dataDirectory, string table) => Path.Combine(dataDirectory, table + ".DBF");

        /// <summary>
        /// Rows are copied into a list before the reader is disposed, so read must take all it
        /// needs from the current row and keep no reference to the reader.
        /// </summary>
        private static List<T> ReadTable<T>(string dataDirectory, string table, Func<DbfDataReader, T> read)
        {
            using (DbfDataReader rdr = new DbfDataReader(GetTablePath(dataDirectory, table), _encoding))
            {
                List<T> rows = new List<T>();
                while (rdr.Read()) rows.Add(read(rdr));
                return rows;
            }
        }
    }
}
