/*
 * Tests the parts of the SQL Server sources that need no database: embedded DML scripts,
 * overriding them with .sql files beside the assembly, exporting the built-in scripts, factory
 * wiring per target system, RO number trimming, connection string parsing and table name rules.
 * The override test writes into the assembly folder, then deletes the file and reloads in a
 * finally block, so the static override state is back to built-in before later tests run.
 */
using System.IO;
using System.Net.Http;
using System.Threading;
using Microsoft.Extensions.DependencyInjection;
using VelsaVel.Data;
using VelsaVel.Data.SqlServer;
using VelsaVel.Data.SqlServer.MimeRixEnterprise;
using VelsaVel.Data.SqlServer.Mitchell;
using VelsaVel.Data.SqlServer.ROWriter;
using Xunit;

namespace VelsaVel.Tests;

/// <summary>SQL Server can't be had here: these are the rules the SQL Server jobs rest on that run without one.</summary>
public class SqlServerSourcesTests
{
    [Fact]
    public void Each_ROWriter_DML_script_loads_from_its_embedded_resource_with_the_parameters_its_caller_binds()
    {
        // Each script is checked for a parameter or name its caller depends on, which catches a
        // missing or renamed embedded resource.
        Assert.Contains("@custNo", InsertAppointsDml.GetDmlSqlText());
        Assert.Contains("@laborOp", InsertLaborDml.GetDmlSqlText());
        Assert.Contains("DALREVO_ShopDbTag", InsertSetupshopdbDml.GetDmlSqlText());
        Assert.Contains("PARTDESC", RepairPartdescPartlinePartnoNullsToEmptyDml.GetDmlSqlText());
        Assert.Contains("@rowVersion", UpdateDboRODml.GetDmlSqlText());
    }

    [Fact]
    public void A_sql_file_beside_the_assembly_overrides_the_built_in_query_after_reload()
    {
        string dir = Path.GetDirectoryName(typeof(SqlOverrides).Assembly.Location)!;
        string path = Path.Combine(dir, "SqlServer.ROWriter.UPDATE-dbo.RO.dmlQuery.sql");
        // This is captured before the override so the last assertion can show the built-in text
        // comes back.
        string builtIn = UpdateDboRODml.GetDmlSqlText();
        try
        {
            File.WriteAllText(path, "UPDATE dbo.RO SET WRITER = @writer WHERE CSGUID = @csGuid;");
            // Reload returns the files it picked up, so the test can confirm that its own file was
            // among them.
            IReadOnlyList<FileInfo> loaded = SqlOverrides.Reload();

            Assert.Contains(loaded, f => f.Name == "SqlServer.ROWriter.UPDATE-dbo.RO.dmlQuery.sql");
            Assert.Equal("UPDATE dbo.RO SET WRITER = @writer WHERE CSGUID = @csGuid;", UpdateDboRODml.GetDmlSqlText());
        }
        finally
        {
            File.Delete(path);
            // Reloading after the file is deleted restores the built-in query for tests that run
            // later.
            SqlOverrides.Reload();
        }
        Assert.Equal(builtIn, UpdateDboRODml.GetDmlSqlText());
    }

    [Fact]
    public void Export_sql_writes_the_built_in_queries_under_the_names_SqlOverrides_loads()
    {
        var dir = new DirectoryInfo(Path.Combine(Path.GetTempPath(), "VelsaVelSqlExport-" + Guid.NewGuid().ToString("N")));
        try
        {
            // Exported names follow the form SqlServer.Source.Query.sql, the same names the
            // override loader looks for, so an exported file can be edited and placed beside the
            // assembly.
            SqlFiles.ExportInternalSqlFilesTo(dir);

            string[] names = dir.GetFiles("*.sql").Select(f => f.Name).ToArray();
            Assert.Contains("SqlServer.ROWriter.WorkOrdersQuery.sql", names);
            Assert.Contains("SqlServer.VastOffice.StatusValuesQuery.sql", names);
            Assert.Equal(UpdateDboRODml.GetDmlSqlText(), File.ReadAllText(Path.Combine(dir.FullName, "SqlServer.ROWriter.UPDATE-dbo.RO.dmlQuery.sql")));

            // Exporting again into the same folder overwrites the files.
            SqlFiles.ExportInternalSqlFilesTo(dir);
            // A second export into the same folder overwrites the files rather than adding to them
            // or failing, so the count stays the same.
            Assert.Equal(names.Length, dir.GetFiles("*.sql").Length);
        }
        finally
        {
            dir.Delete(recursive: true);
        }
    }

    [Fact]
    public async Task Discovery_without_a_reachable_server_offers_the_sources_default_settings()
    {
        var services = new ServiceCollection();
        services.AddHttpClient();
        var dataService = new DefaultDataService(new DataSourceFactory(services.BuildServiceProvider().GetRequiredService<IHttpClientFactory>()));

        // The data service's first discovery token is 1.
        IReadOnlyList<VelsaVel.Config.DataSourceDefaultConfig> configs = await dataService.AutodiscoverAsync(TargetSystem.ROWriterSql);

        // Assert.Single returns the one config found, so its target system can be checked.
        var config = Assert.Single(configs);
        Assert.Equal(TargetSystem.ROWriterSql, config.TargetSystem);
    }

    [Fact]
    public void ROWriter_RO_numbers_lose_their_leading_zeros_for_the_hub_but_keep_the_Q_prefix()
    {
        // Leading zeros are removed after the Q prefix, so Q0000005 becomes Q5. Spaces around the
        // number are trimmed too, so " 000120 " becomes 120, and an all-blank number throws.
        Assert.Equal("Q5", WorkOrdersRow.TrimROWriterRONO("Q0000005"));
        Assert.Equal("120", WorkOrdersRow.TrimROWriterRONO(" 000120 "));
        Assert.Throws<ArgumentException>(() => WorkOrdersRow.TrimROWriterRONO(" "));
    }

    [Fact]
    public void Connection_strings_need_a_server_a_database_and_a_login()
    {
        SqlConnectionParams p = SqlConnectionParams.Parse("Data Source=shop\\SQLEXPRESS;Initial Catalog=ROWriter;User ID=velsavel;Password=pw;Connect Timeout=7");
        Assert.Equal("shop\\SQLEXPRESS", p.DataSource);
        Assert.Equal("ROWriter", p.InitialCatalog);
        // IsT1 and AsT1 read the second case of the auth union, here a user name and password
        // login, while IsT0 below is integrated security.
        Assert.True(p.Auth.IsT1);
        Assert.Equal("velsavel", p.Auth.AsT1.UserID);
        // Keys the parser has no field for, such as Connect Timeout, stay in AdditionalParameters.
        Assert.Equal("7", p.AdditionalParameters["Connect Timeout"]?.ToString());

        Assert.True(SqlConnectionParams.TryCreateFromConnectionString("Server=shop;Database=ROWriter;Integrated Security=true", out SqlConnectionParams? windows));
        Assert.True(windows!.Auth.IsT0);

        // A string with no login, one with no database, and one not in key=value form are each
        // refused by TryCreate, while Parse throws on an empty string.
        Assert.False(SqlConnectionParams.TryCreateFromConnectionString("Data Source=shop;Initial Catalog=ROWriter", out _));
        Assert.False(SqlConnectionParams.TryCreateFromConnectionString("Data Source=shop;User ID=velsavel", out _));
        Assert.False(SqlConnectionParams.TryCreateFromConnectionString("not a connection string", out _));
        Assert.Throws<ArgumentException>(() => SqlConnectionParams.Parse(""));
    }

    [Fact]
    public async Task The_data_service_creates_the_SQL_Server_source_and_its_test_refuses_an_incomplete_connection_string()
    {
        var services = new ServiceCollection();
        services.AddHttpClient();
        var factory = new DataSourceFactory(services.BuildServiceProvider().GetRequiredService<IHttpClientFactory>());
        var dataService = new DefaultDataService(factory);

        var expected = new Dictionary<TargetSystem, Type>
        {
            [TargetSystem.MitchellSql] = typeof(MitchellSqlDataSource),
            [TargetSystem.MimeRixEnterpriseSql] = typeof(MimeRixEnterpriseSqlDataSource),
            [TargetSystem.AllDataServiceCenter] = typeof(AllDataServiceCenterDataSource),
            [TargetSystem.MaxxTraxx] = typeof(MaxxTraxxDataSource),
            [TargetSystem.TcsTirePower] = typeof(TcsTirePowerDataSource),
            [TargetSystem.Vast] = typeof(VastDataSource),
            [TargetSystem.ROWriterSql] = typeof(ROWriterSqlDataSource),
        };
        foreach (var pair in expected)
        {
            // "Data Source=shop" alone is enough to create every source, so creation does not
            // reject an incomplete string; the MitchellSql connection test below is where that
            // happens.
            IDataSource source = dataService.CreateDataSource(pair.Key, "Data Source=shop", shopId: "");
            Assert.IsType(pair.Value, source);
            Assert.Equal(pair.Key, source.TargetSystem);
            // Each system must have exactly one discovery service and a default config tagged with
            // the same system.
            Assert.Single(factory.GetDiscoveryServicesForTargetSystem(pair.Key));
            Assert.Equal(pair.Key, DataSourceFactory.GetDefaultConfig(pair.Key).TargetSystem);
        }

        // The service's Welnerex loop runs only for sources that are IWelnerexDataSource.
        Assert.IsAssignableFrom<IWelnerexDataSource>(dataService.CreateDataSource(TargetSystem.ROWriterSql, "Data Source=shop", shopId: ""));

        DatabaseTestResult result = await dataService.TestDataSourceAsync(TargetSystem.MitchellSql, "Data Source=shop");

        Assert.False(result.IsSuccess);
        // The message names Initial Catalog, the part missing from the string.
        Assert.Contains("Initial Catalog", result.Message);
    }

    [Fact]
    public void Required_table_names_default_to_dbo_and_compare_without_regard_to_case()
    {
        // A bare name gets the dbo schema, and a dotted name splits into schema and table.
        SqlTableName[] names = SqlTableName.CreateArray("RO", "dbo.ERO", "sales.Orders");

        Assert.Equal("dbo", names[0].SchemaName);
        Assert.Equal("RO", names[0].TableName);
        // Equality ignores case, so DBO.ero equals dbo.ERO, but a different schema makes two names
        // unequal.
        Assert.Equal(SqlTableName.Create("DBO.ero"), names[1]);
        Assert.Equal("sales", names[2].SchemaName);
        Assert.NotEqual(SqlTableName.Create("dbo.Orders"), names[2]);
    }
}
