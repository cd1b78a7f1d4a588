using System.Data.Common;
using System.IO;

namespace VelsaVel.ElevateDb;

/// <summary>Reads an ElevateDB configuration: the databases it lists and where they are.</summary>
public static class ElevateDbConfigurationUtility
{
    /// <summary>Opens the configuration in <paramref name="configPath"/> and reads its Configuration.Databases.</summary>
    public static ElevateDbConfigurationInformation GetConfigurationInformation(string charset, string? configPath, string? encryptionPassword)
    {
        DbConnectionStringBuilder csb = new DbConnectionStringBuilder
        {
            ["TYPE"] = "LOCAL",
            ["CHARSET"] = charset,
            [ElevateDbConnectionParameters.ConfigPathKey] = configPath ?? string.Empty,
            [ElevateDbConnectionParameters.DatabaseKey] = "Configuration",
        };
        if (encryptionPassword != null) csb[ElevateDbConnectionParameters.EncryptionPasswordKey] = encryptionPassword;

        List<(string Name, string Path)> databases = new List<(string Name, string Path)>();
        using (EDbConnection2 conn = new EDbConnection2(csb.ConnectionString))
        using (EDbCommand2 cmd = conn.CreateCommand())
        {
            cmd.CommandText = "SELECT \"Name\", \"Path\" FROM Configuration.Databases";
            conn.Open();
            using (DbDataReader rdr = cmd.ExecuteReader())
            {
                while (rdr.Read())
                {
                    databases.Add((rdr.GetString(0), rdr.IsDBNull(1) ? string.Empty : rdr.GetString(1)));
                }
            }
        }

        return new ElevateDbConfigurationInformation(databases);
    }

    /// <summary>A database path is valid when it is relative to the configuration folder and names a folder there.</summary>
    public static bool ValidateDatabasePath(string? configPath, string databasePath)
    {
        return !string.IsNullOrWhiteSpace(databasePath)
            && !Path.IsPathRooted(databasePath)
            && Directory.Exists(Path.Combine(configPath ?? string.Empty, databasePath));
    }
}

/// <summary>What <see cref="ElevateDbConfigurationUtility.GetConfigurationInformation"/> read.</summary>
public sealed class ElevateDbConfigurationInformation
{
    public ElevateDbConfigurationInformation(IReadOnlyList<(string Name, string Path)> databases)
    {
        this.Databases = databases;
    }

    public IReadOnlyList<(string Name, string Path)> Databases { get; }
}
