/*
 * Checks that a typed SQL Server data source such as tcp:db01,1433\SALES is split into server
 * name, port and instance name. It also checks that the connection string built from it opens the
 * master database with Windows authentication when no credential is given, or with a SQL login
 * otherwise, and that it carries the trust-certificate choice through.
 */
using System.Net;
using Microsoft.Data.SqlClient;
using VelsaVel.AddUser;
using Xunit;

namespace VelsaVel.Tests;

public class AddUserTests
{
    [Fact]
    public void Typed_instance_connects_to_master_with_Windows_auth_or_a_SQL_login_and_the_trust_certificate_choice()
    {
        // "Connect..." parses the typed text, then builds the connection string from the form's choices.
        SqlServerInstance inst = SqlServerInstance.TryParseConnectionStringDataSource(null, @"tcp:db01,1433\SALES");
        Assert.Equal(("db01", (ushort?)1433, "SALES"), (inst.ServerName, inst.Port, inst.InstanceName));

        SqlConnectionStringBuilder windows = inst.GetConnectionString(null, trustCert: false);
        Assert.Equal((@"tcp:db01,1433\SALES", "master", true, "", false),
            (windows.DataSource, windows.InitialCatalog, windows.IntegratedSecurity, windows.UserID, windows.TrustServerCertificate));

        SqlConnectionStringBuilder login = inst.GetConnectionString(new NetworkCredential("sa", "pw1"), trustCert: true);
        Assert.Equal((false, "sa", "pw1", true), (login.IntegratedSecurity, login.UserID, login.Password, login.TrustServerCertificate));

        // A data source followed by a semicolon and a further keyword is expected to parse to null
        // rather than to an instance.
        Assert.Null(SqlServerInstance.TryParseConnectionStringDataSource(null, "db01;Password=x"));
    }
}
