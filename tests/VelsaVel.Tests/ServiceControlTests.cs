/*
 * Covers the service-control app's event log reader and its import of settings from an older
 * installation's XML config, both of which run without a Windows desktop. Through the
 * MONO_EVENTLOG_TYPE variable, each test's event logs go to a new temporary folder. The class puts
 * back the variable's earlier value on Dispose, which xUnit calls after each test.
 */
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using VelsaVel.ServiceControl;
using VelsaVel.Services.WindowsEventLog;
using Xunit;
using EventLogPredicate = VelsaVel.ServiceControl.EventLogPredicate;

namespace VelsaVel.Tests;

/// <summary>
/// The service-control app's rules that run without WPF and Windows. Event logs are Mono's local
/// ones (MONO_EVENTLOG_TYPE=local:DIR), which EventLog reads back as real entries.
/// </summary>
public class ServiceControlTests : IDisposable
{
    /// <summary>
    /// This is read when the class is constructed, before any test changes it, so Dispose can
    /// restore it; if it was null, restoring removes the variable again.
    /// </summary>
    private readonly string? eventLogTypeBefore = Environment.GetEnvironmentVariable("MONO_EVENTLOG_TYPE");

    public void Dispose() => Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", this.eventLogTypeBefore);

    private static void UseLocalEventLogs()
    {
        // A new GUID folder per call keeps entries from earlier runs or other tests out of the log
        // being read.
        var dir = Path.Combine(Path.GetTempPath(), "VelsaVelServiceControlTests", Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + dir);
    }

    private static void Write(string logName, string source, string message, EventLogEntryType type, byte[]? data = null)
    {
        // A source must be registered against a log before WriteEntry can use it, and registering
        // only when it doesn't exist yet avoids an error on the second write from the same source.
        if (!EventLog.SourceExists(source))
            EventLog.CreateEventSource(source, logName);
        EventLog.WriteEntry(source, message, type, 1, 0, data);
    }

    [Fact]
    public async Task Event_log_view_lists_the_products_entries_from_the_known_logs()
    {
        UseLocalEventLogs();
        Write("Application", "OtherApp", "Disk cleanup finished", EventLogEntryType.Information);
        Write("Application", "OtherApp", "velsavel service failed to read", EventLogEntryType.Error);
        Write("Application", "OtherApp", "Backup done", EventLogEntryType.Information, Encoding.UTF8.GetBytes("from DALREVO Connector Service"));
        Write("DALREVO Connector", "VelsaVelService", "Pushed 3 repair orders", EventLogEntryType.Warning);
        Write("Application", "VelsaVelSetup", "Started", EventLogEntryType.Information);

        // The window from two days back to tomorrow holds the entries just written.
        var items = await new EventLogService().GetEventsAsync(EventLogPredicate.KnownPredicates, DateTime.Today.AddDays(-2), DateTime.Today.AddDays(1), CancellationToken.None);

        // Of the five entries written, three are expected: the Application error whose message
        // mentions velsavel, the entry whose binary data names the connector service, and the one
        // in the connector's own log. The disk cleanup entry and the setup source's entry are not.
        // Sorting ordinally makes the comparison independent of read order.
        Assert.Equal(
            new[] { "Application|Backup done|Informational", "Application|velsavel service failed to read|Error", "DALREVO Connector|Pushed 3 repair orders|Warning" },
            items.Select(i => $"{i.LogName}|{i.FormattedMessage}|{i.Level}").OrderBy(s => s, StringComparer.Ordinal).ToArray());
        Assert.True(items.Single(i => i.Level == EventLevel.Error).IsError);

        // A predicate with sources takes only those sources, ignoring case.
        var predicate = new EventLogPredicate("Application", new[] { "velsavelsetup" }, substrings: null);
        // Reads the Application log directly, so the predicate is checked on its own without the
        // service's date range.
        using var log = new EventLog("Application");
        var matched = log.Entries.Cast<EventLogEntry>().Where(predicate.Match).Select(e => e.Source).ToArray();
        Assert.Equal(new[] { "VelsaVelSetup" }, matched);
    }

    [Fact]
    public void Import_from_the_legacy_service_app_config_beside_this_program_gives_its_settings_as_a_configuration()
    {
        // No service is registered here, so the locator falls back to this program's own folder,
        // where the installed service and its legacy app.config are laid down.
        var serviceExe = Path.Combine(Path.GetDirectoryName(typeof(ConfigurationImporterService).Assembly.Location)!, "VelsaVel.Service.exe");
        // An empty file is enough for this test, since only the settings from the .config beside
        // it are asserted on.
        File.WriteAllText(serviceExe, string.Empty);
        File.WriteAllText(serviceExe + ".config",
            "<configuration><appSettings><add key=\"DalrevoCompanyKey\" value=\"KEY1\" /><add key=\"ShopId\" value=\"7\" /></appSettings></configuration>");
        try
        {
            var imported = new ConfigurationImporterService(new ExistingInstallationLocatorService()).ImportFromVelsaVelServiceXml();

            Assert.Equal(("Legacy XML Configuration", "KEY1", "7"), (imported.Config.ConfigurationName, imported.Config.DalrevoCompanyKey, imported.Config.ShopId));
            Assert.Contains(serviceExe, imported.Message);
        }
        finally
        {
            File.Delete(serviceExe + ".config");
            File.Delete(serviceExe);
        }

        // After cleanup the same import finds nothing and returns a null Config rather than
        // throwing.
        Assert.Null(new ConfigurationImporterService(new ExistingInstallationLocatorService()).ImportFromVelsaVelServiceXml().Config);
    }
}
