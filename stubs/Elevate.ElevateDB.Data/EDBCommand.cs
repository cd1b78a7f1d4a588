// Stand-in for Elevate.ElevateDB.Data.EDBCommand (ElevateDB .NET Data Provider). It only runs on an open
// connection, and an EDBConnection never opens here, so every Execute throws InvalidOperationException.
using System.Data;
using System.Data.Common;
using Stubs.Common;

namespace Elevate.ElevateDB.Data
{
    public sealed class EDBCommand : DbCommand
    {
        private readonly ParameterList<EDBParameter> parameters = new ParameterList<EDBParameter>();

        public override string CommandText { get; set; } = string.Empty;

        public override int CommandTimeout { get; set; } = 30;

        public override CommandType CommandType { get; set; } = CommandType.Text;

        public override bool DesignTimeVisible { get; set; }

        public override UpdateRowSource UpdatedRowSource { get; set; }

        public new EDBConnection? Connection { get; set; }

        protected override DbConnection? DbConnection
        {
            get => this.Connection;
            set => this.Connection = (EDBConnection?)value;
        }

        protected override DbParameterCollection DbParameterCollection => this.parameters;

        protected override DbTransaction? DbTransaction { get; set; }

        public new EDBParameter CreateParameter() => new EDBParameter();

        protected override DbParameter CreateDbParameter() => this.CreateParameter();

        public new EDBDataReader ExecuteReader() => throw EDBConnection.NotOpen();

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) => throw EDBConnection.NotOpen();

        public override int ExecuteNonQuery() => throw EDBConnection.NotOpen();

        public override object ExecuteScalar() => throw EDBConnection.NotOpen();

        public override void Prepare() => throw EDBConnection.NotOpen();

        public override void Cancel()
        {
        }
    }
}
