/*
 * Mirrors one Windows service, as reported by IWindowsServiceControl, into bindable text,
 * button-enable flags and an enabled switch, and maps commands onto service actions. A polling
 * loop calls RefreshOnce about once a second; each call copies the status into the properties and
 * keeps the result in lastServiceState. Start, stop and restart send their request and then wait
 * on PollStatusUntilAsync, which only reads that stored snapshot, so their waits see progress only
 * while polling runs. IsEnabled is false while an action runs. StartPolling, StopPolling and
 * Dispose all go through CloseServicePollCts, so at most one polling token is live.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Input;
using VelsaVel.Views;

namespace VelsaVel.ServiceControl
{
    public sealed class ServiceControlViewModel : BaseViewModel, IDisposable
    {
        private readonly IWindowsServiceControl serviceControl;

        /// <summary>
        /// Owned here: created by StartPolling, cancelled and disposed by CloseServicePollCts, and
        /// null when no loop is running.
        /// </summary>
        private CancellationTokenSource servicePollCts;
        /// <summary>
        /// Last snapshot stored by RefreshOnce; null until the first refresh.
        /// </summary>
        private WindowsServiceState lastServiceState;
        Task servicePollTask;

        private string serviceName;
        private string serviceStatus;
        private bool serviceEnabledSwitchChecked;
        private bool serviceEnabledSwitchEnabled;
        private bool isEnabled;
        private bool startServiceEnabled;
        private bool stopServiceEnabled;
        private bool restartServiceEnabled;
        private bool enableServiceEnabled;
        private bool disableServiceEnabled;
        private bool toggleServiceEnabledEnabled;

        /// <summary>
        /// The private constructor runs first so the commands exist before any *Enabled setter
        /// calls NotifyCanExecuteChanged on them.
        /// </summary>
        public ServiceControlViewModel(IWindowsServiceControl serviceControl)
            : this(default(Private))
        {
            this.serviceControl = serviceControl ?? throw new ArgumentNullException(nameof(serviceControl));
        }

        public void Dispose()
        {
            this.CloseServicePollCts();
        }

        public void StartPolling()
        {
            // Cancels any earlier loop first, so calling StartPolling twice leaves one loop
            // running.
            this.CloseServicePollCts();

            this.servicePollCts = new CancellationTokenSource();
            servicePollTask = ServicePollAsync(servicePollCts.Token);
        }

        public void StopPolling()
        {
            this.CloseServicePollCts();
        }

        /// <summary>
        /// The token is cancelled before disposal so a pending Task.Delay in the loop observes it;
        /// nulling the field lets later calls, such as StopPolling followed by Dispose, skip this
        /// block.
        /// </summary>
        private void CloseServicePollCts()
        {
            if (this.servicePollCts != null)
            {
                this.servicePollCts.Cancel();
                this.servicePollCts.Dispose();
                this.servicePollCts = null;
            }
        }

        /// <summary>
        /// Refreshes immediately, then once a second. Cancellation usually lands inside Task.Delay,
        /// which throws OperationCanceledException, so the task ends cancelled rather than through
        /// the loop condition. ConfigureAwait(true) keeps RefreshOnce on the captured context,
        /// where the bound properties are set.
        /// </summary>
        public async Task ServicePollAsync(CancellationToken ct)
        {
            while (!ct.IsCancellationRequested)
            {
                RefreshOnce();

                await Task.Delay(1000, ct).ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Synchronous; the main window's Refresh also calls it directly. Restart is offered
        /// whenever stop is, because restart begins by stopping.
        /// </summary>
        public void RefreshOnce()
        {
            var result = serviceControl.GetCurrentServiceStatus();

            this.ServiceName = result.ServiceName;
            this.ServiceStatus = result.WSServiceStatus.ToHumanString();

            StartServiceEnabled = result.CanStart;
            StopServiceEnabled = result.CanStop;
            RestartServiceEnabled = result.CanStop;
            EnableServiceEnabled = result.CanEnable;
            DisableServiceEnabled = result.CanDisable;

            // The switch is checked when disabling is possible, meaning the service is currently
            // enabled. Example: CanEnable false and CanDisable true give a checked, usable switch;
            // both false give an unchecked, locked one.
            if (result.CanEnable || result.CanDisable)
            {
                this.SetServiceEnabledSwitchState(result.CanDisable);
            }
            else
            {
                this.SetServiceEnabledSwitchState(null);
            }

            lastServiceState = result;
        }

        /// <summary>
        /// Null means no change can be made now; EnableService and DisableService also pass null to
        /// lock the switch while their request runs.
        /// </summary>
        private void SetServiceEnabledSwitchState(bool? state)
        {
            if (state.HasValue)
            {
                this.ServiceEnabledSwitchChecked = state.Value;
                this.ServiceEnabledSwitchEnabled = true;
            }
            else
            {
                // Neither enabling or disabling the service is possible.
                this.ServiceEnabledSwitchChecked = false;
                this.ServiceEnabledSwitchEnabled = false;
            }
        }

        /// <summary>
        /// Tests the latest snapshot up to timeoutSeconds times and waits 1.1 s after each miss. A
        /// value of 10 means 10 checks and about 11 s before returning false; zero or less returns
        /// false without checking. The delay is slightly longer than the 1 s poll interval, so
        /// successive checks normally see a newer snapshot.
        /// </summary>
        private async Task<bool> PollStatusUntilAsync(int timeoutSeconds, Func<WindowsServiceState, bool> until)
        {
            for (var i = 0; i < timeoutSeconds; i++)
            {
                var state = this.lastServiceState;
                if (until(state))
                {
                    return true;
                }

                await Task.Delay(1100).ConfigureAwait(true);
            }

            return false;
        }

        #region Properties

        public string ServiceName { get => serviceName; set => SetValue(ref serviceName, value); }
        public string ServiceStatus { get => serviceStatus; set => SetValue(ref serviceStatus, value); }
        public bool ServiceEnabledSwitchChecked { get => serviceEnabledSwitchChecked; set => SetValue(ref serviceEnabledSwitchChecked, value); }
        public bool ServiceEnabledSwitchEnabled { get => serviceEnabledSwitchEnabled; set => SetValue(ref serviceEnabledSwitchEnabled, value); }

        public bool IsEnabled { get => isEnabled; set => SetValue(ref isEnabled, value); }

        #endregion // Properties

        /// <summary>
        /// Each command's can-execute reads its matching *Enabled property, and those setters raise
        /// NotifyCanExecuteChanged only on a change.
        /// </summary>
        private ServiceControlViewModel(Private privateCtor)
        {
            StartServiceCommand = new RelayCommand(StartService, () => StartServiceEnabled);
            StopServiceCommand = new RelayCommand(StopService, () => StopServiceEnabled);
            RestartServiceCommand = new RelayCommand(RestartService, () => RestartServiceEnabled);
            EnableServiceCommand = new RelayCommand(EnableService, () => EnableServiceEnabled);
            DisableServiceCommand = new RelayCommand(DisableService, () => DisableServiceEnabled);
            ToggleServiceEnabledCommand = new RelayCommand(ToggleServiceEnabled, () => ToggleServiceEnabledEnabled);
        }

        #region StartServiceCommand

        public RelayCommand StartServiceCommand { get; }

        private async void StartService()
        {
            // IsEnabled comes back when the wait ends, whether or not the service came up in time.
            this.IsEnabled = false;
            try
            {
                await serviceControl.StartServiceAsync();

                // Poll until the service is up for 10 seconds.
                await PollStatusUntilAsync(10, s => s.IsRunning).ConfigureAwait(true);
            }
            finally
            {
                this.IsEnabled = true;
            }
        }

        public bool StartServiceEnabled
        {
            get => startServiceEnabled;
            set
            {
                if (SetValue(ref startServiceEnabled, value))
                {
                    this.StartServiceCommand.NotifyCanExecuteChanged();
                }
            }
        }

        #endregion // StartServiceCommand

        #region StopServiceCommand

        public RelayCommand StopServiceCommand { get; }

        private async void StopService()
        {
            this.IsEnabled = false;
            try
            {
                await serviceControl.StopServiceAsync().ConfigureAwait(true);

                // Poll until the service is stopped for 10 seconds.
                await PollStatusUntilAsync(10, s => s.WSServiceStatus.IsStopped()).ConfigureAwait(true);
            }
            finally
            {
                this.IsEnabled = true;
            }
        }

        public bool StopServiceEnabled
        {
            get => stopServiceEnabled;
            set
            {
                if (SetValue(ref stopServiceEnabled, value))
                {
                    this.StopServiceCommand.NotifyCanExecuteChanged();
                }
            }
        }

        #endregion // StopServiceCommand

        #region RestartServiceCommand

        public RelayCommand RestartServiceCommand { get; }

        private async void RestartService()
        {
            this.IsEnabled = false;
            try
            {
                await serviceControl.StopServiceAsync().ConfigureAwait(true);

                // Poll until the service is stopped for 10 seconds.
                if (!await PollStatusUntilAsync(10, s => s.WSServiceStatus.IsStopped()).ConfigureAwait(true))
                {
                    // Failed to stop the service.
                    return;
                }

                await serviceControl.StartServiceAsync().ConfigureAwait(true);

                // Poll until the service is up for 10 seconds.
                await PollStatusUntilAsync(10, s => s.IsRunning).ConfigureAwait(true);
            }
            finally
            {
                this.IsEnabled = true;
            }
        }

        public bool RestartServiceEnabled
        {
            get => restartServiceEnabled;
            set
            {
                if (SetValue(ref restartServiceEnabled, value))
                {
                    this.RestartServiceCommand.NotifyCanExecuteChanged();
                }
            }
        }

        #endregion // RestartServiceCommand

        #region EnableServiceCommand

        public RelayCommand EnableServiceCommand { get; }

        private async void EnableService()
        {
            // The switch is locked before the request and then set from the outcome rather than
            // from polling.
            this.IsEnabled = false;
            this.SetServiceEnabledSwitchState(null);
            try
            {
                // Enabling here means setting the startup type to automatic with delayed start.
                await serviceControl.SetServiceStartupAutomaticDelayedStartAsync().ConfigureAwait(true);

                this.SetServiceEnabledSwitchState(true);
            }
            catch
            {
                // On failure the switch reverts to unchecked and the exception is rethrown.
                // Because this is an async void method, the exception is raised on the captured
                // synchronization context instead of reaching a caller.
                this.SetServiceEnabledSwitchState(false);

                throw;
            }
            finally
            {
                this.IsEnabled = true;
            }
        }

        public bool EnableServiceEnabled
        {
            get => enableServiceEnabled;
            set
            {
                if (SetValue(ref enableServiceEnabled, value))
                {
                    this.EnableServiceCommand.NotifyCanExecuteChanged();
                }
            }
        }

        #endregion // EnableServiceCommand

        #region DisableServiceCommand

        public RelayCommand DisableServiceCommand { get; }

        private async void DisableService()
        {
            this.IsEnabled = false;
            this.SetServiceEnabledSwitchState(null);
            try
            {
                await serviceControl.SetServiceDisabledAsync().ConfigureAwait(true);

                this.SetServiceEnabledSwitchState(false);
            }
            catch
            {
                // Mirrors EnableService: a failed disable puts the switch back to checked before
                // rethrowing.
                this.SetServiceEnabledSwitchState(true);

                throw;
            }
            finally
            {
                this.IsEnabled = true;
            }
        }

        public bool DisableServiceEnabled
        {
            get => disableServiceEnabled;
            set
            {
                if (SetValue(ref disableServiceEnabled, value))
                {
                    this.DisableServiceCommand.NotifyCanExecuteChanged();
                }
            }
        }

        #endregion // DisableServiceCommand


        #region ToggleServiceEnabledCommand

        public RelayCommand ToggleServiceEnabledCommand { get; }

        private void ToggleServiceEnabled()
        {
            // Nothing happens before the first refresh. After that the snapshot decides: enable
            // when CanEnable is true, otherwise disable, which is attempted even when CanDisable
            // is false.
            var state = lastServiceState;
            if (state is null)
            {
                return;
            }

            if (state.CanEnable)
            {
                EnableService();
            }
            else
            {
                DisableService();
            }
        }

        public bool ToggleServiceEnabledEnabled
        {
            get => toggleServiceEnabledEnabled;
            set
            {
                if (SetValue(ref toggleServiceEnabledEnabled, value))
                {
                    this.ToggleServiceEnabledCommand.NotifyCanExecuteChanged();
                }
            }
        }

        #endregion // ToggleServiceEnabledCommand
    }
}
