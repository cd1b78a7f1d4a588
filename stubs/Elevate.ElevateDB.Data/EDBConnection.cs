// Stand-in for Elevate.ElevateDB.Data.EDBConnection (ElevateDB .NET Data Provider). No ElevateDB engine or
// server can be had here, so Open always fails with EDBException and the callers' own error paths run.
using System.Data;
using System.Data.Common;

namespace Elevate.ElevateDB.Data
{
    public sealed class EDBConnection : DbConnection
    {
        private string connectionString = string.Empty;

        public EDBConnection(string connectionString)
        {
            this.ConnectionString = connectionString;
        }

        /// <summary>Setting it parses it, so a malformed string throws ArgumentException.</summary>
        public override string ConnectionString
        {
            get => this.connectionString;
            set => this.connectionString = new DbConnectionStringBuilder { ConnectionString = value ?? string.Empty }.ConnectionString;
        }

        /// <summary>The DATABASE the connection string names.</summary>
        public override string Database =>
            new DbConnectionStringBuilder { ConnectionString = this.connectionString }.TryGetValue("DATABASE", out object? database)
                ? Convert.ToString(database)
                : string.Empty;

        public override string DataSource => string.Empty;

        public override string ServerVersion => throw NotOpen();

        public override ConnectionState State => ConnectionState.Closed;

        public override void Open()
        {
            throw new EDBException("No ElevateDB engine or server can be reached from this machine; cannot open database '" + this.Database + "'.");
        }

        public override void Close()
        {
        }

        public override void ChangeDatabase(string databaseName) => throw NotOpen();

        public new EDBCommand CreateCommand() => new EDBCommand { Connection = this };

        protected override DbCommand CreateDbCommand() => this.CreateCommand();

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) => throw NotOpen();

        internal static InvalidOperationException NotOpen() => new InvalidOperationException("The connection is not open.");
    }
}
