using System.Data.Common;

using Elevate.ElevateDB.Data;

namespace VelsaVel.ElevateDb;

/// <summary>An ElevateDB connection that hands out <see cref="EDbCommand2"/> commands.</summary>
public sealed class EDbConnection2 : IDisposable
{
    private readonly EDBConnection connection;

    public EDbConnection2(string connectionString)
    {
        this.connection = new EDBConnection(connectionString);
    }

    /// <summary>A connection to <paramref name="databaseName"/>, with the other settings of <paramref name="connectionString"/>.</summary>
    public static EDbConnection2 CreateForDatabase(string connectionString, string databaseName)
    {
        DbConnectionStringBuilder csb = new DbConnectionStringBuilder { ConnectionString = connectionString };
        csb[ElevateDbConnectionParameters.DatabaseKey] = databaseName;
        return new EDbConnection2(csb.ConnectionString);
    }

    public void Open() => this.connection.Open();

    public EDbCommand2 CreateCommand() => new EDbCommand2(this.connection.CreateCommand());

    public void Dispose() => this.connection.Dispose();
}
