using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Threading;

using Meldanor.Utility;

using VelsaVel.Data;
using VelsaVel.Services.Welnerex;
using VelsaVel.Services.Reporting;
using VelsaVel.Services.DalrevoWebServices;
using VelsaVel.Services.DalrevoWebServices.SignalR;

namespace VelsaVel.Service
{
    /// <summary>
    /// Holds the shared configuration and clients for one service run; the Welnerex client and the
    /// SignalR auth object are chosen once here from the data source type.
    /// </summary>
    public sealed class VelsaVelServiceContext
    {
        /// <summary>
        /// This is null iff the DataSource does not implement IWelnerexDataSource
        /// </summary>
        private readonly IWelnerexDataSource welnerexDataSrc;

        /// <summary>
        /// This is null iff the DataSource does not implement IWelnerexDataSource
        /// </summary>
        private readonly ConfiguredWelnerexSvcClient welnerexConfiguredClient;

        /// <summary>
        /// Validates the effective config before building, so a context never exists without a
        /// company key.
        /// </summary>
        public static VelsaVelServiceContext Create(
            IDataSource dataSource,
            IDalrevoDviWebServiceClient dviClient,
            IReportingService reporting,
            Config.EffectiveConfig effectiveConfig,
            CancellationToken processStopToken
        )
        {
            if (dataSource == null) { throw new ArgumentNullException(nameof(dataSource)); }
            if (dviClient == null) { throw new ArgumentNullException(nameof(dviClient)); }
            if (reporting == null) { throw new ArgumentNullException(nameof(reporting)); }
            if (effectiveConfig == null) { throw new ArgumentNullException(nameof(effectiveConfig)); }
            // A null or unset key is rejected here instead of failing later inside the Welnerex or
            // SignalR clients.
            if (!effectiveConfig.DalrevoCompanyKey.IsSet())
            {
                throw new ArgumentException($"{nameof(Config.EffectiveConfig.DalrevoCompanyKey)} is not set.", nameof(effectiveConfig));
            }

            var signalRConfig = effectiveConfig.CreateSignalRClientConfiguration();
            var selectedStatuses = effectiveConfig.GetAllQuickListStatuses();
            return new VelsaVelServiceContext(
                dataSource: dataSource,
                dviClient: dviClient,
                reporting: reporting,
                dalrevoCompanyKey: effectiveConfig.DalrevoCompanyKey,
                selectedStatuses: selectedStatuses,
                signalRConfig: signalRConfig,
                interval: effectiveConfig.AutoRefreshIntervalAsTimeSpan,
                opErrPolicy: effectiveConfig.OpErrorPolicy,
                processStopToken: processStopToken
            );
        }

        public WelnerexDataSourceState State { get; } = new WelnerexDataSourceState();

        /// <summary>
        /// SignalRConfig may be null; then SignalR services are unavailable, and for non-Welnerex
        /// sources SignalRAuthHack stays null too.
        /// </summary>
        public VelsaVelServiceContext(
            IDataSource dataSource,
            IDalrevoDviWebServiceClient dviClient,
            IReportingService reporting,
            string dalrevoCompanyKey,
            IReadOnlySet2<string> selectedStatuses,
            ISignalRClientConfig? signalRConfig,
            TimeSpan interval,
            OpErrPolicy opErrPolicy,
            CancellationToken processStopToken
        )
        {
            this.DataSource = dataSource ?? throw new ArgumentNullException(nameof(dataSource));
            this.DviClient = dviClient ?? throw new ArgumentNullException(nameof(dviClient));
            this.Reporting = reporting ?? throw new ArgumentNullException(nameof(reporting));
            this.DalrevoCompanyKey = dalrevoCompanyKey ?? throw new ArgumentNullException(nameof(dalrevoCompanyKey));
            this.SelectedWOStatuses = selectedStatuses ?? throw new ArgumentNullException(nameof(selectedStatuses));
            this.SignalRConfig = signalRConfig;
            this.Interval = interval;
            this.OpErrPolicy = opErrPolicy;

            // Welnerex sources always get an auth object built from the Welnerex token manager, whether or
            // not SignalRConfig is set, so TryGetSignalRServices still depends on SignalRConfig.
            if (DataSource is IWelnerexDataSource welnerexDs)
            {
                var welnerexClient = DviClient.WelnerexClient;
                welnerexDataSrc = welnerexDs;
                welnerexConfiguredClient = new ConfiguredWelnerexSvcClient(
                    DalrevoCompanyKey, welnerexClient, welnerexDs, Reporting
                );

                // Shares the token manager of the configured Welnerex client, so SignalR and Welnerex
                // calls use the same tokens; processStopToken lets it stop with the process.
                this.SignalRAuthHack = new SignalRAuthForWelnerexSnepTokens(
                    welnerexConfiguredClient.TokenManager,
                    reporting,
                    processStopToken
                );
            }
            else
            {
                // Both Welnerex fields stay null together, which HasWelnerexServices and
                // TryGetWelnerexServices rely on.
                welnerexDataSrc = null;
                welnerexConfiguredClient = null;

                if (this.SignalRConfig != null)
                {
                    this.SignalRAuthHack = new SignalRAuthForNonWelnerexDalrevoCompanyKeyShops(
                        this.SignalRConfig,
                        reporting
                    );
                }
            }
        }

        public IDataSource DataSource { get; }

        public IDalrevoDviWebServiceClient DviClient { get; }

        public IReportingService Reporting { get; }

        public string DalrevoCompanyKey { get; }

        public IReadOnlySet2<string> SelectedWOStatuses { get; }

        public ISignalRClientConfig? SignalRConfig { get; }

        public ISignalRAuthHack? SignalRAuthHack { get; }

        public TimeSpan Interval { get; }

        public OpErrPolicy OpErrPolicy { get; }

        public bool HasWelnerexServices
        {
            get
            {
                return welnerexDataSrc != null && welnerexConfiguredClient != null;
            }
        }

        /// <summary>
        /// Returns true only when both outputs are non-null, matching the NotNullWhen contract.
        /// </summary>
        public bool TryGetWelnerexServices(
            [NotNullWhen(returnValue: true)] out IWelnerexDataSource? welnerexDataSrc,
            [NotNullWhen(returnValue: true)] out ConfiguredWelnerexSvcClient? welnerexClient
        )
        {
            welnerexDataSrc = this.welnerexDataSrc;
            welnerexClient = this.welnerexConfiguredClient;
            return welnerexDataSrc != null && welnerexClient != null;
        }

        /// <summary>
        /// True only when both a config and an auth object exist; either can be null on its own.
        /// </summary>
        public bool TryGetSignalRServices(
            [NotNullWhen(returnValue: true)] out ISignalRClientConfig? signalRConfig,
            [NotNullWhen(returnValue: true)] out ISignalRAuthHack? authHack
        )
        {
            signalRConfig = this.SignalRConfig;
            authHack = this.SignalRAuthHack;
            return signalRConfig != null && authHack != null;
        }
    }
}
