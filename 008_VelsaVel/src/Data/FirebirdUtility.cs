using System;
using System.Globalization;

namespace VelsaVel.Data;

/// <summary>
/// A utility class for operations related to Firebird databases.
/// </summary>
public static class FirebirdUtility
{
    /// <summary>
    /// Takes in a dataSource, port, databaseFileName, user, and password for creating connection strings for Firebird databases
    /// </summary>
    /// <param name="dataSource">A dataSource</param>
    /// <param name="port">A port</param>
    /// <param name="databaseFileName">A file path for a database</param>
    /// <param name="user">A username</param>
    /// <param name="password">A password</param>
    /// <returns>A connection string</returns>
    [CLSCompliant(false)]
    public static string CreateFirebirdConnectionString(string dataSource, ushort port, string databaseFileName, string user, string password)
    {
        // Caller values are inserted as given, followed by fixed options such as dialect 3 and a
        // pool of at most 50. Invariant culture keeps the port digits plain, so 3050 is written as
        // Port=3050.
        return
            string.Format(
                CultureInfo.InvariantCulture,
                "User={0};Password={1};Database={2};DataSource={3};Port={4};Dialect=3;Charset=NONE;Role=;Connection lifetime=15;Pooling=true;MinPoolSize=0;MaxPoolSize=50;Packet Size=8192;ServerType=0;",
                user,
                password,
                databaseFileName,
                dataSource,
                port);
    }
}
