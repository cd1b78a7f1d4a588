/*
 * Builds an ODBC connection-string builder for Progress databases. Only the keywords whose values
 * are supplied get set.
 */
using System;
using System.Data.Common;
using System.Data.Odbc;

using Meldanor.Utility;

namespace VelsaVel.Data;

public static class ProgressUtility
{
    public static string DataDirect32BitOdbcDriverName
        => "DATADIRECT 4.10 32-BIT Progress SQL92 v9.1E";

    // Note that "Database" is synonymous with "Database Filename" and probably shouldn't be used. Use "DB" instead.
    // https://docs.progress.com/para.r/para_DSN__and__DB_connection_parameter.html?hl=progress%2Cconnection%2Cparameters
    [CLSCompliant(false)]
    public static OdbcConnectionStringBuilder CreateConnectionStringBuilder(
        string? driver,
        string? dataSourceName,
        string? dbName,
        string? host,
        ushort? port,
        string? userId,
        string? password
    )
    {
        // The driver falls back to DataDirect32BitOdbcDriverName whenever IsSetOrNull yields null
        // for the given driver.
        OdbcConnectionStringBuilder csb = new()
        {
            Driver = driver.IsSetOrNull() ?? DataDirect32BitOdbcDriverName
        };

        if (dataSourceName.IsSet())
        {
            csb.Dsn = dataSourceName;
        }

        if (host.IsSet())
        {
            // HOST, DB, UID and PWD are set through the indexer as raw keywords. Each is set only
            // when IsSet accepts the value; otherwise that key stays absent from the string.
            csb["HOST"] = host;
        }

        // Port is checked only for null, so any value, zero included, is written as the text
        // FmtInv produces.
        if (port is not null)
        {
            csb["PORT"] = port.Value.FmtInv();
        }

        if (dbName.IsSet())
        {
            csb["DB"] = dbName;
        }

        if (userId.IsSet())
        {
            csb["UID"] = userId;
        }

        if (password.IsSet())
        {
            csb["PWD"] = password;
        }

        return csb;
    }
}
