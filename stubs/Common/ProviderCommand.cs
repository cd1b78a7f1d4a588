// Part of the stand-ins for the Advantage and ElevateDB ADO.NET providers (stubs/Advantage.Data.Provider,
// stubs/Elevate.ElevateDB.Data), which link this file: what AdsCommand and EDBCommand share. A command only
// runs on an open connection, and neither connection ever opens here, so every Execute throws
// InvalidOperationException.
using System.Data;
using System.Data.Common;

namespace Stubs.Common
{
    public abstract class ProviderCommand<TConnection, TParameter, TDataReader> : DbCommand
        where TConnection : DbConnection
        where TParameter : DbParameter, new()
        where TDataReader : DbDataReader
    {
        private readonly ParameterList<TParameter> parameters = new ParameterList<TParameter>();

        public override string CommandText { get; set; } = string.Empty;

        public override int CommandTimeout { get; set; } = 30;

        public override CommandType CommandType { get; set; } = CommandType.Text;

        public override bool DesignTimeVisible { get; set; }

        public override UpdateRowSource UpdatedRowSource { get; set; }

        public new TConnection? Connection { get; set; }

        protected override DbConnection? DbConnection
        {
            get => this.Connection;
            set => this.Connection = (TConnection?)value;
        }

        protected override DbParameterCollection DbParameterCollection => this.parameters;

        protected override DbTransaction? DbTransaction { get; set; }

        public new TParameter CreateParameter() => new TParameter();

        protected override DbParameter CreateDbParameter() => this.CreateParameter();

        public new TDataReader ExecuteReader() => throw ProviderConnection.NotOpen();

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) => throw ProviderConnection.NotOpen();

        public override int ExecuteNonQuery() => throw ProviderConnection.NotOpen();

        public override object ExecuteScalar() => throw ProviderConnection.NotOpen();

        public override void Prepare() => throw ProviderConnection.NotOpen();

        public override void Cancel()
        {
        }
    }
}
