/*
 * Builds and runs one monitor per service configuration. Create checks its arguments, wraps the
 * configuration in an EffectiveConfig, asks the data service for a data source and builds a DVI
 * client on the shared HTTP client factory. A data source failure is logged as fatal and gives
 * null rather than an exception. RunLoopOrFailFastAsync then builds a service context, picks the
 * Welnerex or legacy loop from it and hands either loop the throttle semaphore the caller passed
 * in. Cancellation through the token ends the method quietly; any other exception is logged and
 * ends the process.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using VelsaVel.Config;
using VelsaVel.Data;
using VelsaVel.Services.DalrevoWebServices;
using VelsaVel.Services.Reporting;

namespace VelsaVel.Service
{
    /// <summary>
    /// Runs the loop of one service configuration: the Welnerex loop when its data source has Welnerex
    /// services, else the legacy loop.
    /// </summary>
    public sealed class VelsaVelMonitor
    {
        private readonly EffectiveConfig effectiveConfig;
        private readonly IReportingService reporting;
        private readonly IDataSource dataSource;
        private readonly IDalrevoDviWebServiceClient dviClient;
        /// <summary>
        /// Passed in rather than created here, so the caller decides which monitors share it; this
        /// class only hands it to whichever loop runs.
        /// </summary>
        private readonly SemaphoreSlim dviThrottle;

        private VelsaVelMonitor(EffectiveConfig effectiveConfig, IReportingService reporting, IDataSource dataSource, IDalrevoDviWebServiceClient dviClient, SemaphoreSlim dviThrottle)
        {
            this.effectiveConfig = effectiveConfig;
            this.reporting = reporting;
            this.dataSource = dataSource;
            this.dviClient = dviClient;
            this.dviThrottle = dviThrottle;
        }

        /// <summary>
        /// Returns null, after reporting why, when the configuration's data source cannot be created.
        /// </summary>
        public static VelsaVelMonitor Create(ActualConfig actualConfig, IReportingService reporting, IDataService dataService, IHttpClientFactory hcf, SemaphoreSlim dviThrottle)
        {
            if (actualConfig == null) throw new ArgumentNullException(nameof(actualConfig));
            if (reporting == null) throw new ArgumentNullException(nameof(reporting));
            if (dataService == null) throw new ArgumentNullException(nameof(dataService));
            if (hcf == null) throw new ArgumentNullException(nameof(hcf));
            if (dviThrottle == null) throw new ArgumentNullException(nameof(dviThrottle));

            // Built before the try so the catch below can name its TargetSystem in the fatal log
            // entry.
            var effectiveConfig = new EffectiveConfig(actualConfig);
            IDataSource dataSource;
            try
            {
                dataSource = dataService.CreateDataSource(effectiveConfig.TargetSystem, effectiveConfig.ConnectionString, effectiveConfig.ShopId, actualConfig.ConfigurationName);
            }
            catch (Exception ex)
            {
                reporting.LogFatal($"[{nameof(VelsaVelMonitor)}.{nameof(Create)}] Could not create the {effectiveConfig.TargetSystem} data source of configuration \"{actualConfig.ConfigurationName}\".", ex);
                return null;
            }

            // Built only after the data source exists, so nothing else is created when Create
            // returns null.
            var dviClient = new DalrevoDviServiceClient(hcf, effectiveConfig, reporting);
            return new VelsaVelMonitor(effectiveConfig, reporting, dataSource, dviClient, dviThrottle);
        }

        /// <summary>
        /// Runs until cancelled; any other end of the loop ends the process.
        /// </summary>
        public async Task RunLoopOrFailFastAsync(CancellationToken cancellationToken)
        {
            // Only an OperationCanceledException thrown while the token is cancelled counts as a
            // normal stop; one thrown otherwise, such as an HttpClient timeout, falls to the fatal
            // branch.
            try
            {
                // Created inside the try, so a failure while building the context also ends the
                // process.
                var context = VelsaVelServiceContext.Create(dataSource, dviClient, reporting, effectiveConfig, cancellationToken);
                if (context.HasWelnerexServices)
                {
                    await WelnerexVelsaVelLoop.RunAsync(context, effectiveConfig, dviThrottle, cancellationToken).ConfigureAwait(false);
                }
                else
                {
                    await LegacyVelsaVelLoop.RunAsync(context, effectiveConfig, dviThrottle, cancellationToken).ConfigureAwait(false);
                }
            }
            catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
            {
            }
            catch (Exception ex)
            {
                // A const, so the same text goes to the event log and to FailFast.
                const string message = "[" + nameof(VelsaVelMonitor) + "." + nameof(RunLoopOrFailFastAsync) + "] The loop failed. Ending the process.";
                reporting.LogFatal(message, ex);
                // FailFast ends the process at once, without finally blocks or finalizers, so the
                // LogFatal call has to come before it.
                Environment.FailFast(message, ex);
            }
        }
    }
}
