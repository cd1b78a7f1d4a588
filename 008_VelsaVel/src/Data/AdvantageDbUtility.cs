using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using Advantage.Data.Provider;

namespace VelsaVel.Data;

/// <summary>
/// A class used to perform helpful Advantage Data Architect (ADS) operations.
/// Please see https://docs.advantagedatabase.com/Documents/Advantage-Data-Architect-Users-Guide/Connecting-to-a-Data-Source-Using-Advantage-/Connection-String-Properties for more information about connection strings.
/// </summary>
public static class AdvantageDbUtility
{
    /// <summary>
    /// Returns a connection for a Advantage Data Architect (ADS) data source.
    /// </summary>
    /// <param name="dataSource">The non-null, non-empty file path to the data source.  If connecting to a data dictionary, this path should point to the *.add file.</param>
    /// <param name="parameters">Optional. A collection of additional parameters to pass to the <see cref="AdsConnection" />.</param>
    /// <returns>A connection string to an Advantage Data Architect data source.</returns>
    public static string GetConnectionString(string dataSource, NameValueCollection parameters)
    {
        // Keys in parameters are applied after DataSource, so one that names the same setting
        // replaces the path given here.
        var connStr = new AdsConnectionStringBuilder()
        {
            DataSource = dataSource
        };

        if (parameters != null)
        {
            // Enumerating a NameValueCollection yields its keys; a key added twice with "a" and
            // "b" reads back as the single value "a,b".
            foreach (string key in parameters)
            {
                var value = parameters[key];
                // Blank values are skipped, so a parameter cannot clear a setting to empty.
                if (!string.IsNullOrWhiteSpace(value))
                {
                    connStr[key] = value;
                }
            }
        }

        return connStr.ToString();
    }

    /// <summary>
    /// Parses an Advantage Data Architect (ADS) connection string.
    /// </summary>
    /// <param name="connectionString">The non-null, non-empty connection string.</param>
    /// <returns>An <see cref="AdsConnectionStringBuilder" /> if the connection string was valid.</returns>
    public static AdsConnectionStringBuilder ParseConnectionString(string connectionString)
    {
        return new AdsConnectionStringBuilder { ConnectionString = connectionString };
    }

    // https://github.com/AdvantageDatabase/advantage-ado-net/blob/master/advantage.data.provider/Type/AdsServerTypes.cs
    // https://github.com/AdvantageDatabase/advantage-ado-net/blob/master/advantage.data.provider/Connection/AdsConnection.cs#L208
    // http://sedna.advsys.net/viewtopic.php?f=4&t=1282
    internal static AdsServerTypes ParseAdsServerType(string serverType)
    {
        // Null, empty or blank input means no server type.
        if (string.IsNullOrWhiteSpace(serverType))
        {
            return AdsServerTypes.None;
        }

        // The server type could either be set as an integer or as a delimited string of server type names.
        if (int.TryParse(serverType, NumberStyles.Integer, CultureInfo.InvariantCulture, out var enumIntegerValue))
        {
            // The cast keeps whatever bits the number carries; it is not checked against the named
            // members.
            return (AdsServerTypes)enumIntegerValue;
        }

        // Example: " remote | Local ||" becomes "remote" and "Local", giving Remote | Local. Names
        // that match nothing are ignored, so input with only unknown names yields None.
        var serverTypeValues = serverType.Split('|').Select(s => s.Trim()).Where(s => !string.IsNullOrWhiteSpace(s)).ToArray();
        var result = AdsServerTypes.None;

        // This is value is *not* null since we check for both white space and empty above.
        foreach (var value in serverTypeValues)
        {
            // ReSharper disable once ConvertIfStatementToSwitchStatement
            if (string.Equals("REMOTE", value, StringComparison.OrdinalIgnoreCase))
            {
                result |= AdsServerTypes.Remote;
            }

            if (string.Equals("LOCAL", value, StringComparison.OrdinalIgnoreCase))
            {
                result |= AdsServerTypes.Local;
            }

            if (string.Equals("AIS", value, StringComparison.OrdinalIgnoreCase))
            {
                result |= AdsServerTypes.Internet;
            }
        }

        return result;
    }
}
