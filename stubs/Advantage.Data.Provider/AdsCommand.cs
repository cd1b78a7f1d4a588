// Stand-in for Advantage.Data.Provider.AdsCommand (Advantage .NET Data Provider). It only runs on an open
// connection, and an AdsConnection never opens here, so every Execute throws InvalidOperationException.
using System.Data;
using System.Data.Common;
using Stubs.Common;

namespace Advantage.Data.Provider
{
    public sealed class AdsCommand : DbCommand
    {
        private readonly ParameterList<AdsParameter> parameters = new ParameterList<AdsParameter>();

        public override string CommandText { get; set; } = string.Empty;

        public override int CommandTimeout { get; set; } = 30;

        public override CommandType CommandType { get; set; } = CommandType.Text;

        public override bool DesignTimeVisible { get; set; }

        public override UpdateRowSource UpdatedRowSource { get; set; }

        public new AdsConnection? Connection { get; set; }

        protected override DbConnection? DbConnection
        {
            get => this.Connection;
            set => this.Connection = (AdsConnection?)value;
        }

        protected override DbParameterCollection DbParameterCollection => this.parameters;

        protected override DbTransaction? DbTransaction { get; set; }

        public new AdsParameter CreateParameter() => new AdsParameter();

        protected override DbParameter CreateDbParameter() => this.CreateParameter();

        /// <summary>Adds a named input parameter; a null value is sent as DBNull.</summary>
        public AdsParameter AddParameter(string name, object? value)
        {
            AdsParameter parameter = this.CreateParameter();
            parameter.ParameterName = name;
            parameter.Value = value ?? DBNull.Value;
            this.parameters.Add(parameter);
            return parameter;
        }

        public new AdsDataReader ExecuteReader() => throw AdsConnection.NotOpen();

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) => throw AdsConnection.NotOpen();

        public override int ExecuteNonQuery() => throw AdsConnection.NotOpen();

        public override object ExecuteScalar() => throw AdsConnection.NotOpen();

        public override void Prepare() => throw AdsConnection.NotOpen();

        public override void Cancel()
        {
        }
    }
}
