// Part of the stand-ins for the Advantage and ElevateDB ADO.NET providers (stubs/Advantage.Data.Provider,
// stubs/Elevate.ElevateDB.Data), which link this file: what AdsConnection and EDBConnection share. Neither
// server can be had here, so a connection is never open; each provider's Open throws its own exception.
using System.Data;
using System.Data.Common;

namespace Stubs.Common
{
    public abstract class ProviderConnection : DbConnection
    {
        private string connectionString = string.Empty;

        protected ProviderConnection(string connectionString)
        {
            this.ConnectionString = connectionString;
        }

        /// <summary>Setting it parses it (see <see cref="Parse"/>), so a malformed string throws ArgumentException.</summary>
        public override string ConnectionString
        {
            get => this.connectionString;
            set => this.connectionString = this.Parse(value ?? string.Empty).ConnectionString;
        }

        public override string Database => string.Empty;

        public override string DataSource => string.Empty;

        public override string ServerVersion => throw NotOpen();

        public override ConnectionState State => ConnectionState.Closed;

        public override void Close()
        {
        }

        public override void ChangeDatabase(string databaseName) => throw NotOpen();

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) => throw NotOpen();

        protected virtual DbConnectionStringBuilder Parse(string connectionString) => new DbConnectionStringBuilder { ConnectionString = connectionString };

        internal static InvalidOperationException NotOpen() => new InvalidOperationException("The connection is not open.");
    }
}
