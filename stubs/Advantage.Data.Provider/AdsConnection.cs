// Stand-in for Advantage.Data.Provider.AdsConnection (Advantage .NET Data Provider). No Advantage Database
// Server can be had here, so Open always fails with AdsException and the callers' own error paths run.
using System.Data.Common;
using Stubs.Common;

namespace Advantage.Data.Provider
{
    public sealed class AdsConnection : ProviderConnection
    {
        public AdsConnection(string connectionString)
            : base(connectionString)
        {
        }

        public override string DataSource => ((AdsConnectionStringBuilder)this.Parse(this.ConnectionString)).DataSource ?? string.Empty;

        public override void Open()
        {
            throw new AdsException("No Advantage Database Server can be reached from this machine; cannot open '" + this.DataSource + "'.");
        }

        public new AdsCommand CreateCommand() => new AdsCommand { Connection = this };

        protected override DbCommand CreateDbCommand() => this.CreateCommand();

        /// <summary>Parses Advantage keywords, so an unknown keyword throws ArgumentException too.</summary>
        protected override DbConnectionStringBuilder Parse(string connectionString) => new AdsConnectionStringBuilder { ConnectionString = connectionString };
    }
}
