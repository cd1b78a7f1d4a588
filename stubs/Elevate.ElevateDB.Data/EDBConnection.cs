// Stand-in for Elevate.ElevateDB.Data.EDBConnection (ElevateDB .NET Data Provider). No ElevateDB engine or
// server can be had here, so Open always fails with EDBException and the callers' own error paths run.
using System.Data.Common;
using Stubs.Common;

namespace Elevate.ElevateDB.Data
{
    public sealed class EDBConnection : ProviderConnection
    {
        public EDBConnection(string connectionString)
            : base(connectionString)
        {
        }

        /// <summary>The DATABASE the connection string names.</summary>
        public override string Database =>
            this.Parse(this.ConnectionString).TryGetValue("DATABASE", out object? database)
                ? Convert.ToString(database)
                : string.Empty;

        public override void Open()
        {
            throw new EDBException("No ElevateDB engine or server can be reached from this machine; cannot open database '" + this.Database + "'.");
        }

        public new EDBCommand CreateCommand() => new EDBCommand { Connection = this };

        protected override DbCommand CreateDbCommand() => this.CreateCommand();
    }
}
