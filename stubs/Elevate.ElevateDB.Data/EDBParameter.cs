// Stand-in for Elevate.ElevateDB.Data.EDBParameter (ElevateDB .NET Data Provider): a named command parameter.
using System.Data;
using System.Data.Common;

namespace Elevate.ElevateDB.Data
{
    public sealed class EDBParameter : DbParameter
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
