/*
 * Runs each local-database data source end to end. For MimeRix it creates a throwaway Firebird
 * database as SYSDBA, adds the tables and a tracs user with MimeRixDataSource's password, fills in
 * rows and drops the database in finally. For Traction it writes dBase III files into a temporary
 * folder and deletes that folder afterwards. The read tests fetch status counts, pick the one
 * status flagged as the source default, read that status's repair orders and run the database
 * test. Janco StockTrac, Traction Advantage and Genesis Four are pointed at paths or drivers that
 * do not exist, so only the form of their failures is checked.
 */
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using FirebirdSql.Data.FirebirdClient;
using Microsoft.Extensions.DependencyInjection;
using VelsaVel.Data;
using VelsaVel.Model;
using Xunit;

namespace VelsaVel.Tests
{
    /// <summary>
    /// The data sources over local databases, created as the program creates them (DefaultDataService
    /// over DataSourceFactory): MimeRix on the Firebird server at 127.0.0.1:3050 (SYSDBA's password from
    /// /etc/firebird/3.0/SYSDBA.password), Traction on dBase files the test writes, Janco StockTrac and
    /// Traction Advantage on their engines' stand-ins.
    /// </summary>
    public sealed class LocalDbSourcesTests
    {
        /// <summary>
        /// A single instance serves every test in the class; its factory gets the default
        /// IHttpClientFactory from a fresh service collection.
        /// </summary>
        private static readonly DefaultDataService _dataService = new DefaultDataService(
            new DataSourceFactory(new ServiceCollection().AddHttpClient().BuildServiceProvider().GetRequiredService<IHttpClientFactory>()));

        [Fact]
        public async Task MimeRixReadsRepairOrdersOfOneStatus()
        {
            // Customer 8 has only CUSTNAME, order 102 has no vehicle and order 103 has a different
            // status. Together they cover a missing first name, a missing vehicle and the status
            // filter.
            string database = CreateFirebirdDatabase(withVehicles: true,
                ("INSERT INTO CUSTOMER (CUSTID, CUSTNAME, FIRSTNAME, LASTNAME, EMAIL, CELLNUM) VALUES (@p0, @p1, @p2, @p3, @p4, @p5)", new object[] { 7, "Doe, Jane", "Jane", "Doe", "jane@example.com", "555-0100" }),
                ("INSERT INTO CUSTOMER (CUSTID, CUSTNAME) VALUES (@p0, @p1)", new object[] { 8, "Cash customer" }),
                ("INSERT INTO VEH (VEHID, CUSTID, MAKE, MODEL, MODELYEAR, LICENSENUM, VIN) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6)", new object[] { 3, 7, "Ford", "F-150", 2015, "ABC123", "1FTEW1E80FFA00001" }),
                ("INSERT INTO ROH (ROID, ROSTATUS, CUSTID, VEHID, ODOMETERIN, PROMISEDDATE) VALUES (@p0, @p1, @p2, @p3, @p4, @p5)", new object[] { 101, "Repair Order", 7, 3, 90500, new DateTime(2026, 12, 15, 10, 0, 0) }),
                ("INSERT INTO ROH (ROID, ROSTATUS, CUSTID, VEHID) VALUES (@p0, @p1, @p2, @p3)", new object[] { 102, "Repair Order", 8, DBNull.Value }),
                ("INSERT INTO ROH (ROID, ROSTATUS, CUSTID, VEHID) VALUES (@p0, @p1, @p2, @p3)", new object[] { 103, "Invoice", 7, 3 }));
            try
            {
                IDataSource source = _dataService.CreateDataSource(TargetSystem.MimeRix, MimeRixConnectionString(database), shopId: null);

                var statuses = await source.RepairOrders.GetStatusValuesAsync(CancellationToken.None);
                // Exactly one status is expected to be the source default; with these rows it is
                // "Repair Order", since orders 101 and 102 come back.
                RepairOrderStatus open = statuses.Single(s => s.IsDataSourceDefault);
                var orders = await source.RepairOrders.GetRepairOrdersAsync(open, CancellationToken.None);

                // Statuses come back by name with their row counts: one Invoice row and two Repair
                // Order rows.
                Assert.Equal(new[] { ("Invoice", 1), ("Repair Order", 2) }, statuses.Select(s => (s.DatabaseIdentifier, s.Count)));
                // Order 103 is left out as an Invoice, and 102 is expected ahead of 101.
                Assert.Equal(new[] { 102, 101 }, orders.Select(o => o.RepairOrderNumber.Number!.Value));
                // Customer 8 has no FIRSTNAME, so its CUSTNAME is expected in the first-name
                // field.
                Assert.Equal("Cash customer", orders[0].CustomerFirstName);
                // Mileage is expected from ODOMETERIN, and make and year from the joined VEH row.
                Assert.Equal(("Jane", "Doe", "Ford", 2015, 90500), (orders[1].CustomerFirstName, orders[1].CustomerLastName, orders[1].VehicleMake, orders[1].VehicleYear, orders[1].VehicleMileage));
                Assert.True((await _dataService.TestDataSourceAsync(TargetSystem.MimeRix, MimeRixConnectionString(database))).IsSuccess);
            }
            finally
            {
                // Dropping in finally removes the database even when an assertion fails.
                DropFirebirdDatabase(database);
            }
        }

        [Fact]
        public async Task MimeRixTestReportsMissingTables()
        {
            // Without vehicles the VEH table is never created, and the database test is expected
            // to name it in its message.
            string database = CreateFirebirdDatabase(withVehicles: false);
            try
            {
                DatabaseTestResult result = await _dataService.TestDataSourceAsync(TargetSystem.MimeRix, MimeRixConnectionString(database));

                Assert.False(result.IsSuccess);
                Assert.Contains("VEH", result.Message);
            }
            finally
            {
                DropFirebirdDatabase(database);
            }
        }

        [Fact]
        public async Task TractionReadsRepairOrdersOfOneStatus()
        {
            string folder = WriteTractionTables(withVehicles: true);
            try
            {
                // Traction's connection string is "directory=" followed by the URI-escaped folder
                // path.
                IDataSource source = _dataService.CreateDataSource(TargetSystem.Traction, "directory=" + Uri.EscapeDataString(folder), shopId: null);

                var statuses = await source.RepairOrders.GetStatusValuesAsync(CancellationToken.None);
                RepairOrderStatus open = statuses.Single(s => s.IsDataSourceDefault);
                var orders = await source.RepairOrders.GetRepairOrdersAsync(open, CancellationToken.None);

                // Status identifiers are the raw STATUS letters: one "C" order and two "O" orders.
                Assert.Equal(new[] { ("C", 1), ("O", 2) }, statuses.Select(s => (s.DatabaseIdentifier, s.Count)));
                // Only the two "O" orders are read, and they are identified by their INVOICE text.
                Assert.Equal(new[] { "I-1001", "I-1003" }, orders.Select(o => o.RepairOrderNumber.Text));
                // ORDER holds year 2011 for I-1001, but 2012 is expected and the plate issuer "XY"
                // is VEHICLE's STATE, so these values come from the joined VEHICLE row.
                Assert.Equal(("Ann", "Lee", "Toyota", 2012, "XY"), (orders[0].CustomerFirstName, orders[0].CustomerLastName, orders[0].VehicleMake, orders[0].VehicleYear, orders[0].VehiclePlateIssuer));
                // Of the customer's phone columns only M_PHONE is filled, and it is expected back
                // as a single phone of kind Mobile.
                Assert.Equal(new[] { "Mobile" }, orders[0].CustomerPhones.Select(p => p.Kind));
                // I-1003 points at customer 9 and vehicle 8, which exist in neither table. The
                // name therefore comes from the order's NAME and the make from its own VEH_MAKE.
                Assert.Equal(("WALK IN", "Honda"), (orders[1].CustomerFirstName, orders[1].VehicleMake));
                Assert.True((await _dataService.TestDataSourceAsync(TargetSystem.Traction, "directory=" + Uri.EscapeDataString(folder))).IsSuccess);
            }
            finally
            {
                Directory.Delete(folder, recursive: true);
            }
        }

        [Fact]
        public async Task TractionTestReportsMissingTables()
        {
            string folder = WriteTractionTables(withVehicles: false);
            try
            {
                DatabaseTestResult result = await _dataService.TestDataSourceAsync(TargetSystem.Traction, "directory=" + Uri.EscapeDataString(folder));

                Assert.False(result.IsSuccess);
                // A missing VEHICLE.DBF gives a fixed message that names no file.
                Assert.Equal("The Traction data files were not found in the folder.", result.Message);
            }
            finally
            {
                Directory.Delete(folder, recursive: true);
            }
        }

        [Fact]
        public async Task JancoStockTracNeedsAShopAndAnEngine()
        {
            // CONFIGPATH points at a folder that does not exist.
            const string cs = "TYPE=LOCAL;CONFIGPATH=/nonexistent;DATABASE=CONFIGURATION";

            // With no shop id the call fails with ShopRequiredUserReadableException; given a shop,
            // it fails instead with EDBException from the ElevateDB provider.
            await Assert.ThrowsAsync<ShopRequiredUserReadableException>(() => _dataService.CreateDataSource(TargetSystem.JancoStockTrac, cs, shopId: null).RepairOrders.GetStatusValuesAsync(CancellationToken.None));
            await Assert.ThrowsAsync<Elevate.ElevateDB.Data.EDBException>(() => _dataService.CreateDataSource(TargetSystem.JancoStockTrac, cs, shopId: "SHOP1").RepairOrders.GetStatusValuesAsync(CancellationToken.None));
        }

        [Fact]
        public async Task TractionAdvantageTestReportsTheServerError()
        {
            // The .add file does not exist, so the provider fails to open it.
            IDataSource source = _dataService.CreateDataSource(TargetSystem.TractionAdvantage, "Data Source=/nonexistent/traction.add;TableType=CDX", shopId: null);

            DatabaseTestResult result = await source.TestDatabaseAsync(CancellationToken.None);

            Assert.False(result.IsSuccess);
            // The AdsException is expected inside the result instead of being thrown.
            Assert.IsType<Advantage.Data.Provider.AdsException>(result.Exception);
        }

        [Fact]
        public async Task GenesisFourTestReportsTheDriverErrorAsAResult()
        {
            // No ODBC driver has this name, and the failure is expected back as a result carrying
            // its exception rather than thrown.
            DatabaseTestResult result = await _dataService.TestDataSourceAsync(TargetSystem.GenesisFourServiceShop, "Driver={No Such Progress Driver};HOST=127.0.0.1;PORT=1;DB=s2k");

            Assert.False(result.IsSuccess);
            Assert.NotNull(result.Exception);
        }

        // --- Firebird: a database with the tables and columns MimeRixDataSource reads, and its fixed user. ---

        private static string MimeRixConnectionString(string database) => "DataSource=127.0.0.1;Port=3050;Database=" + database;

        /// <summary>
        /// Takes the SYSDBA password from the ISC_PASSWORD= line of the Firebird password file and
        /// strips any surrounding quotes. Pooling is off, so these connections are not kept open
        /// after use.
        /// </summary>
        private static string SysdbaConnectionString(string database)
        {
            string password = File.ReadAllLines("/etc/firebird/3.0/SYSDBA.password")
                .Select(l => l.Trim()).First(l => l.StartsWith("ISC_PASSWORD=", StringComparison.Ordinal))
                .Substring("ISC_PASSWORD=".Length).Trim('"', '\'');
            return new FbConnectionStringBuilder { DataSource = "127.0.0.1", Port = 3050, Database = database, UserID = "SYSDBA", Password = password, Pooling = false }.ToString();
        }

        /// <summary>
        /// Makes a uniquely named .fdb file under the temp path with 4096-byte pages, then runs the
        /// DDL and the parameterised inserts over one SYSDBA connection.
        /// </summary>
        private static string CreateFirebirdDatabase(bool withVehicles, params (string Sql, object[] Values)[] inserts)
        {
            string database = Path.Combine(Path.GetTempPath(), "velsavel-mimerix-" + Guid.NewGuid().ToString("N") + ".fdb");
            // The two flags turn forced writes off and let the call overwrite an existing file.
            FbConnection.CreateDatabase(SysdbaConnectionString(database), 4096, false, true);

            // MimeRixConnectionString names no user, so tracs is created with MimeRixDataSource's
            // password and given SELECT on each table the source reads.
            var ddl = new List<string>
            {
                "CREATE OR ALTER USER tracs PASSWORD '" + VelsaVel.Data.MimeRixDataSource.MimeRixPassword + "'",
                "CREATE TABLE CUSTOMER (CUSTID INTEGER NOT NULL, CUSTNAME VARCHAR(110), FIRSTNAME VARCHAR(30), LASTNAME VARCHAR(30), COMPANY VARCHAR(50), EMAIL VARCHAR(100), CONTACTNAME VARCHAR(30), CONTACTPHONE VARCHAR(14), DAYNUM VARCHAR(25), EVENINGNUM VARCHAR(25), FAXNUM VARCHAR(25), CELLNUM VARCHAR(25), ALTPHONE1 VARCHAR(25), ALTPHONE2 VARCHAR(25))",
                "CREATE TABLE ROH (ROID INTEGER NOT NULL, ROSTATUS VARCHAR(12), CUSTID INTEGER, VEHID INTEGER, ODOMETERIN INTEGER, PROMISEDDATE TIMESTAMP, CONTACTNAME VARCHAR(30), CONTACTPHONE VARCHAR(14))",
                "GRANT SELECT ON CUSTOMER TO USER tracs",
                "GRANT SELECT ON ROH TO USER tracs",
            };
            if (withVehicles)
            {
                ddl.Add("CREATE TABLE VEH (VEHID INTEGER NOT NULL, CUSTID INTEGER, MAKE VARCHAR(50), MODEL VARCHAR(75), MODELYEAR SMALLINT, LICENSENUM VARCHAR(10), VIN VARCHAR(18))");
                ddl.Add("GRANT SELECT ON VEH TO USER tracs");
            }

            using var connection = new FbConnection(SysdbaConnectionString(database));
            connection.Open();
            foreach (string sql in ddl)
            {
                using var command = new FbCommand(sql, connection);
                command.ExecuteNonQuery();
            }
            // Values bind by position to @p0, @p1 and so on, and DBNull.Value stores NULL.
            foreach (var (sql, values) in inserts)
            {
                using var command = new FbCommand(sql, connection);
                for (int i = 0; i < values.Length; i++)
                    command.Parameters.AddWithValue("@p" + i, values[i]);
                command.ExecuteNonQuery();
            }

            return database;
        }

        private static void DropFirebirdDatabase(string database)
        {
            // Pooled connections are cleared first, because Firebird will not drop a database that
            // still has attachments.
            FbConnection.ClearAllPools();
            FbConnection.DropDatabase(SysdbaConnectionString(database));
        }

        // --- Traction: ORDER, CUSTOMER and VEHICLE dBase III tables at the column positions TractionReaders reads. ---

        internal static string WriteTractionTables(bool withVehicles)
        {
            string folder = Path.Combine(Path.GetTempPath(), "velsavel-traction-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);

            // ORDER: 0 KEY, 1 INVOICE, 4 CUST_KEY, 8 VEH_KEY, 9 VEH_MILAGE (N), 10 VEH_YEAR, 11 VEH_MAKE,
            // 12 VEH_MODEL, 13 VEH_TAG, 14 NAME, 16 STATUS, 38 DATE_ADDED (D).
            WriteDbf(Path.Combine(folder, "ORDER.DBF"), 39, new Dictionary<int, char> { [9] = 'N', [38] = 'D' },
                Row(0, "0000000001", 1, "I-1001", 4, "0000000002", 8, "0000000003", 9, "88000", 10, "2011", 11, "Toyota", 12, "Corolla", 13, "TAG1", 14, "LEE, ANN", 16, "O", 38, "20261201"),
                Row(0, "0000000002", 1, "I-1002", 4, "0000000002", 8, "0000000003", 9, "87000", 10, "2011", 11, "Toyota", 12, "Corolla", 13, "TAG1", 14, "LEE, ANN", 16, "C", 38, "20261101"),
                Row(0, "0000000004", 1, "I-1003", 4, "0000000009", 8, "0000000008", 9, "12000", 10, "2020", 11, "Honda", 12, "Civic", 13, "TAG2", 14, "WALK IN", 16, "O", 38, "20261202"));

            // CUSTOMER: 0 KEY, 10 COMPANY, 12 FNAME, 13 LNAME, 17 EMAIL, 19 H_PHONE, 20 W_PHONE, 21 W_EXT,
            // 22 F_PHONE, 23 M_PHONE, 24 mobile text flag.
            WriteDbf(Path.Combine(folder, "CUSTOMER.DBF"), 25, new Dictionary<int, char>(),
                Row(0, "0000000002", 12, "Ann", 13, "Lee", 17, "ann@example.com", 23, "555-0101", 24, "Y"));

            // VEHICLE: 0 KEY, 1 CUST_KEY, 2 YEAR, 4 MAKE, 5 MODEL, 8 VIN, 10 MILES (N), 24 STATE.
            if (withVehicles)
            {
                // Vehicle key 3 belongs to customer 2 and matches VEH_KEY in I-1001 and I-1002,
                // while I-1003's vehicle 8 has no row.
                WriteDbf(Path.Combine(folder, "VEHICLE.DBF"), 25, new Dictionary<int, char> { [10] = 'N' },
                    Row(0, "0000000003", 1, "0000000002", 2, "2012", 4, "Toyota", 5, "Corolla LE", 8, "JT2BF22K1Y0000001", 10, "88100", 24, "XY"));
            }

            return folder;
        }

        /// <summary>
        /// Takes pairs of column index and text, so Row(0, "A", 14, "B") gives {0: "A", 14: "B"};
        /// WriteDbf writes any column left out as blanks.
        /// </summary>
        private static Dictionary<int, string> Row(params object[] columnsAndValues)
        {
            var row = new Dictionary<int, string>();
            for (int i = 0; i < columnsAndValues.Length; i += 2) row[(int)columnsAndValues[i]] = (string)columnsAndValues[i + 1];
            return row;
        }

        /// <summary>A dBase III table: 'C' columns of 30 characters unless <paramref name="types"/> says 'N' (10) or 'D' (8).</summary>
        private static void WriteDbf(string path, int columnCount, Dictionary<int, char> types, params Dictionary<int, string>[] rows)
        {
            // Columns missing from types are 'C'.
            char Type(int c) => types.TryGetValue(c, out char t) ? t : 'C';
            int Length(int c) => Type(c) switch { 'N' => 10, 'D' => 8, _ => 30 };

            // For ORDER's 39 columns the header is 32 + 39 × 32 + 1 = 1281 bytes. A record is one
            // flag byte plus the widths: 37 × 30 + 10 + 8 + 1 = 1129.
            int headerLength = 32 + 32 * columnCount + 1;
            int recordLength = 1 + Enumerable.Range(0, columnCount).Sum(Length);
            using var w = new BinaryWriter(File.Create(path));
            // Version byte 0x03 is dBase III without memo, followed by the last-update date as
            // years since 1900, month and day.
            w.Write((byte)0x03); w.Write((byte)126); w.Write((byte)12); w.Write((byte)14);
            // BinaryWriter writes little-endian: a 32-bit record count, then 16-bit header and
            // record lengths. The 20 zero bytes pad the header to 32 bytes.
            w.Write(rows.Length); w.Write((short)headerLength); w.Write((short)recordLength);
            w.Write(new byte[20]);
            for (int c = 0; c < columnCount; c++)
            {
                // Each descriptor takes 32 bytes: an 11-byte zero-padded name (F0, F1 and so on),
                // the type letter, 4 reserved bytes, the width, zero decimals and 14 reserved
                // bytes.
                byte[] name = new byte[11];
                Encoding.ASCII.GetBytes("F" + c).CopyTo(name, 0);
                w.Write(name); w.Write((byte)Type(c)); w.Write(new byte[4]); w.Write((byte)Length(c)); w.Write((byte)0); w.Write(new byte[14]);
            }

            // 0x0D ends the field descriptors.
            w.Write((byte)0x0D);
            foreach (var row in rows)
            {
                // A space as the first byte marks the record as not deleted.
                w.Write((byte)' ');
                for (int c = 0; c < columnCount; c++)
                {
                    string value = row.TryGetValue(c, out string? v) ? v : string.Empty;
                    // 'N' values are right-aligned and the others left-aligned, both padded with
                    // spaces, so "88000" fills a 10-wide N field as five spaces then 88000.
                    w.Write(Encoding.ASCII.GetBytes(Type(c) == 'N' ? value.PadLeft(Length(c)) : value.PadRight(Length(c))));
                }
            }

            // 0x1A is the dBase end-of-file marker.
            w.Write((byte)0x1A);
        }
    }
}
