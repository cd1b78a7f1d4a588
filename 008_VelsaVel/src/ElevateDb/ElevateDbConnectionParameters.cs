using System.Data.Common;

namespace VelsaVel.ElevateDb;

/// <summary>The settings of an ElevateDB connection string that the data sources read.</summary>
public sealed class ElevateDbConnectionParameters
{
    internal const string ConfigPathKey = "CONFIGPATH";
    internal const string DatabaseKey = "DATABASE";
    internal const string EncryptionPasswordKey = "ENCRYPTIONPASSWORD";

    private ElevateDbConnectionParameters(string? configPathRaw, string? databaseName, string? encryptionPassword)
    {
        this.ConfigPathRaw = configPathRaw;
        this.DatabaseName = databaseName;
        this.EncryptionPassword = encryptionPassword;
    }

    /// <summary>The configuration folder as written in the connection string.</summary>
    public string? ConfigPathRaw { get; }

    public string? DatabaseName { get; }

    public string? EncryptionPassword { get; }

    /// <summary>A malformed connection string throws <see cref="ArgumentException"/>; absent settings are null.</summary>
    public static ElevateDbConnectionParameters Parse(string connectionString)
    {
        DbConnectionStringBuilder csb = new DbConnectionStringBuilder { ConnectionString = connectionString };

        return new ElevateDbConnectionParameters(Get(csb, ConfigPathKey), Get(csb, DatabaseKey), Get(csb, EncryptionPasswordKey));
    }

    private static string? Get(DbConnectionStringBuilder csb, string key) => csb.TryGetValue(key, out object? value) ? Convert.ToString(value) : null;
}
