/*
 * Loads service configurations from a file, or from the legacy app config if the file yields none,
 * and checks them with Validate. It logs the outcome and then builds a factory holding those
 * configurations and its dependencies. CreateMonitors later turns each stored configuration into a
 * monitor. Every monitor gets the same data service, HTTP client factory and caller-supplied
 * semaphore.
 */
using VelsaVel.Config;
using VelsaVel.Data;
using VelsaVel.Services.Reporting;
using Meldanor.Utility;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace VelsaVel.Service
{
    /// <summary>
    /// Provides methods for creating monitors.
    /// </summary>
    public class VelsaVelMonitorFactoryService : IVelsaVelMonitorFactoryService
    {
        /// <summary>
        /// These three dependencies are handed unchanged to every monitor that CreateMonitors
        /// builds.
        /// </summary>
        private readonly IHttpClientFactory hcf;
        private readonly IDataService dataService;
        private readonly IReportingService reportingService;

        /// <summary>
        /// Initializes a new instance of the <see cref="VelsaVelMonitorFactoryService"/> class.
        /// </summary>
        /// <param name="hcf">The <see cref="IHttpClientFactory"/>, provided by the <c>Microsoft.Extensions.Http</c> library.</param>
        /// <param name="configs">The configurations to be used.</param>
        /// <exception cref="ArgumentNullException">If a parameter is <see langword="null" />.</exception>
        public VelsaVelMonitorFactoryService(IHttpClientFactory hcf, IDataService dataService, IReportingService reportingService, IReadOnlyList<ServiceActualConfig> configs)
        {
            this.hcf = hcf ?? throw new ArgumentNullException(nameof(hcf));
            this.dataService = dataService ?? throw new ArgumentNullException(nameof(dataService));
            this.reportingService = reportingService ?? throw new ArgumentNullException(nameof(reportingService));
            // Only null is rejected here; the configurations themselves are not validated, so an
            // empty or partly invalid list is accepted.
            LoadedServiceConfigurations = configs ?? throw new ArgumentNullException(nameof(configs));
        }

        /// <summary>
        /// Loads the service configuration from the given config file.
        /// </summary>
        /// <param name="hcf">An <see cref="IHttpClientFactory" />.</param>
        /// <param name="configurationFile">The service configuration file. Must not be <see langword="null" />.</param>
        public static async Task<VelsaVelMonitorFactoryService> LoadFromConfigFileAsync(IHttpClientFactory hcf, IDataService dataService, IReportingService reportingService, FileInfo configurationFile)
        {
            if (hcf == null)
            {
                throw new ArgumentNullException(nameof(hcf));
            }

            if (dataService == null)
            {
                throw new ArgumentNullException(nameof(dataService));
            }

            if (reportingService == null)
            {
                throw new ArgumentNullException(nameof(reportingService));
            }

            if (configurationFile == null)
            {
                throw new ArgumentNullException(nameof(configurationFile));
            }

            // FileInfo caches file-system state, so Refresh is needed for Exists to reflect
            // whether the file is there now rather than when the object was created.
            configurationFile.Refresh();

            if (!configurationFile.Exists)
            {
                string nonfatalErrorMessage = $"[{nameof(VelsaVelMonitorFactoryService)}.{nameof(LoadFromConfigFileAsync)}]" + $" Configuration file \"{configurationFile.FullName}\" does not exist.";
                reportingService.LogFatal(nonfatalErrorMessage);
                // A missing file is reported as fatal but signalled by returning null instead of
                // throwing, so callers must check the result for null.
                return null;
            }

            List<ServiceActualConfig> serviceActualConfigs = new List<ServiceActualConfig>();

            // Problems met while reading the file are passed to the reporting service as nonfatal
            // messages through this callback instead of being thrown here.
            var fileServiceConfigsOrEmpty = await ServiceConfigUtility.LoadServiceActualConfigsAsync(configurationFile.FullName, (msg, ex) => reportingService.LogNonfatal(msg, ex)).ConfigureAwait(false);

            // Baseline case: try to load configuration files from the file system.
            serviceActualConfigs.AddRange(fileServiceConfigsOrEmpty);

            if (serviceActualConfigs.Count == 0)
            {
                // Fallback.
                var tryLoad = ServiceConfigUtility.LoadServiceActualConfigFromLegacyAppConfig(ActualConfig.EntryAssemblyFileName);
                // The legacy fallback is only tried when the file produced no configurations at
                // all, and it is only added if Validate reports zero problems.
                if (tryLoad is not null && tryLoad.Validate().Count == 0)
                {
                    serviceActualConfigs.Add(tryLoad);
                }
            }

            int count = serviceActualConfigs.Count;
            // Validate returns a collection of problems, so a count of zero means valid. For
            // example, with 3 loaded and 2 valid, the nonfatal branch logs "Found 3 service
            // configurations. Only 2 are valid.", and all 3 still go to the constructor.
            int countOfValidConfigs = serviceActualConfigs.Where(c => c.Validate().Count == 0).Count();
            // When no configuration is valid, including when none were loaded, the load aborts
            // with a fatal log and returns null.
            if (countOfValidConfigs < 1)
            {
                string nonfatalErrorMessage = $"[{nameof(VelsaVelMonitorFactoryService)}.{nameof(LoadFromConfigFileAsync)}]" + $" Found {count} service configurations, {countOfValidConfigs} of which are valid. Aborting.";
                reportingService.LogFatal(nonfatalErrorMessage);
                return null;
            }
            else if (count != countOfValidConfigs)
            {
                reportingService.LogNonfatal($"[{nameof(VelsaVelMonitorFactoryService)}.{nameof(LoadFromConfigFileAsync)}]" + $" Found {count} service configurations. Only {countOfValidConfigs} are valid.");
            }
            else
            {
                reportingService.LogEvent($"[{nameof(VelsaVelMonitorFactoryService)}.{nameof(LoadFromConfigFileAsync)}]" + $" Found {count} service configurations. All {countOfValidConfigs} are valid.");
            }

            return new VelsaVelMonitorFactoryService(hcf, dataService, reportingService, serviceActualConfigs);
        }

        /// <summary>
        /// Gets the configurations currently loaded into this instance, e.g. for GUI purposes, or perhaps restart / terminate.
        /// </summary>
        public IReadOnlyList<ServiceActualConfig> LoadedServiceConfigurations { get; }

        /// <summary>
        /// Creates monitors from this object's configurations.
        /// </summary>
        public IReadOnlyList<VelsaVelMonitor> CreateMonitors(SemaphoreSlim dviThrottle)
        {
            // With several configurations, each monitor gets a reporting service labelled with its
            // configuration name so their logs can be told apart. A monitor for which Create
            // returns null is skipped rather than failing the whole batch.
            if (this.LoadedServiceConfigurations.Count > 1)
            {
                List<VelsaVelMonitor> multipleMonitorsList = new List<VelsaVelMonitor>();
                foreach (ActualConfig actualConfig in this.LoadedServiceConfigurations.Select(sac => sac.ToActualConfig()))
                {
                    // The same dviThrottle instance is passed to every monitor, so all monitors
                    // from one call draw on a single shared semaphore.
                    var monitor = VelsaVelMonitor.Create(actualConfig, reportingService.WithLabel(actualConfig.ConfigurationName), dataService, hcf, dviThrottle);

                    if (monitor is not null)
                    {
                        multipleMonitorsList.Add(monitor);
                    }
                }

                return multipleMonitorsList;
            }
            else if (this.LoadedServiceConfigurations.Count == 1)
            {
                // A single configuration uses the unlabelled reporting service. WhereNotNull drops
                // a null monitor, so the result can be empty.
                return this.LoadedServiceConfigurations.Select(sac => sac.ToActualConfig()).Select(ac => VelsaVelMonitor.Create(ac, reportingService, dataService, hcf, dviThrottle)).WhereNotNull().ToList();
            }

            // With no loaded configurations, an empty array is returned rather than null.
            return Array.Empty<VelsaVelMonitor>();
        }
    }
}
