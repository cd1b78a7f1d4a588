/*
 * Hosts the monitors as a Windows service. OnStart creates event-log reporting, builds an HTTP
 * client factory from a DI container, loads the configuration file beside the assembly and, when
 * loading gives a factory service, starts a monitor group. OnStop stops and disposes that group,
 * then logs and disposes reporting. Both fields are set only in OnStart, so OnStop checks each for
 * null.
 */
using System.IO;
using System.Net.Http;
using System.ServiceProcess;
using Microsoft.Extensions.DependencyInjection;
using VelsaVel.Config;
using VelsaVel.Data;
using VelsaVel.Data.WebServices;
using VelsaVel.Services.Reporting;

namespace VelsaVel.Service
{
    /// <summary>
    /// The Windows service: on start it loads the service configurations from the file beside the exe
    /// and starts one monitor per configuration; on stop it stops them.
    /// </summary>
    public sealed class VelsaVelWindowsService : ServiceBase
    {
        public static string WindowsServiceName => ServiceValues.ServiceName;

        private EventLogReportingService reporting;
        private VelsaVelMonitorGroup monitorGroup;

        public VelsaVelWindowsService()
        {
            this.ServiceName = WindowsServiceName;
        }

        protected override void OnStart(string[] args)
        {
            reporting = EventLogReportingService.Create(ServiceValues.EventSourceName);
            reporting.LogEvent($"{WindowsServiceName} starting.");

            var services = new ServiceCollection();
            services.AddHttpClient();
            services.AddVelsaVelHttpClients();
            // The container serves only to get IHttpClientFactory; the provider itself is not
            // kept.
            var hcf = services.BuildServiceProvider().GetRequiredService<IHttpClientFactory>();
            var dataService = new DefaultDataService(new DataSourceFactory(hcf));

            var exeDirectory = Path.GetDirectoryName(typeof(VelsaVelWindowsService).Assembly.Location);
            var configurationFile = new FileInfo(Path.Combine(exeDirectory, ServiceConfigFile.DefaultFileName));
            // Blocks on the async load because OnStart is synchronous; a null result leaves
            // monitorGroup null and the service running with no monitors.
            var monitorFactoryService = VelsaVelMonitorFactoryService.LoadFromConfigFileAsync(hcf, dataService, reporting, configurationFile).GetAwaiter().GetResult();
            if (monitorFactoryService != null)
            {
                monitorGroup = VelsaVelMonitorGroup.CreateAndStart(monitorFactoryService);
            }
        }

        protected override void OnStop()
        {
            if (monitorGroup != null)
            {
                // Waits for the monitors to stop before disposing them, so OnStop returns only
                // after they have ended.
                monitorGroup.StopAsync().GetAwaiter().GetResult();
                monitorGroup.Dispose();
            }
            reporting?.LogEvent($"{WindowsServiceName} stopped.");
            reporting?.Dispose();
        }
    }
}
