// Part of the stand-ins for the Advantage and ElevateDB ADO.NET providers (stubs/Advantage.Data.Provider,
// stubs/Elevate.ElevateDB.Data), which link this file: the named command parameter both AdsParameter and
// EDBParameter are.
using System.Data;
using System.Data.Common;

namespace Stubs.Common
{
    public abstract class ProviderParameter : DbParameter
    {
        public override DbType DbType { get; set; } = DbType.String;

        public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;

        public override bool IsNullable { get; set; }

        public override string ParameterName { get; set; } = string.Empty;

        public override int Size { get; set; }

        public override string SourceColumn { get; set; } = string.Empty;

        public override bool SourceColumnNullMapping { get; set; }

        public override object? Value { get; set; }

        public override void ResetDbType() => this.DbType = DbType.String;
    }
}
