// Stand-in for Advantage.Data.Provider.AdsConnection (Advantage .NET Data Provider). No Advantage Database
// Server can be had here, so Open always fails with AdsException and the callers' own error paths run.
using System.Data;
using System.Data.Common;

namespace Advantage.Data.Provider
{
    public sealed class AdsConnection : DbConnection
    {
        private string connectionString = string.Empty;

        public AdsConnection(string connectionString)
        {
            this.ConnectionString = connectionString;
        }

        /// <summary>Setting it parses it, so a malformed string or an unknown keyword throws ArgumentException.</summary>
        public override string ConnectionString
        {
            get => this.connectionString;
            set => this.connectionString = new AdsConnectionStringBuilder { ConnectionString = value ?? string.Empty }.ConnectionString;
        }

        public override string Database => string.Empty;

        public override string DataSource => new AdsConnectionStringBuilder { ConnectionString = this.connectionString }.DataSource ?? string.Empty;

        public override string ServerVersion => throw NotOpen();

        public override ConnectionState State => ConnectionState.Closed;

        public override void Open()
        {
            throw new AdsException("No Advantage Database Server can be reached from this machine; cannot open '" + this.DataSource + "'.");
        }

        public override void Close()
        {
        }

        public override void ChangeDatabase(string databaseName) => throw NotOpen();

        public new AdsCommand CreateCommand() => new AdsCommand { Connection = this };

        protected override DbCommand CreateDbCommand() => this.CreateCommand();

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) => throw NotOpen();

        internal static InvalidOperationException NotOpen() => new InvalidOperationException("The connection is not open.");
    }
}
