/*
 * Shows and controls one Windows service through an IWindowsServiceControl. A polling loop calls
 * RefreshOnce about once a second, copying the service's name, status and allowed actions into
 * bindable properties and storing the latest state in lastServiceState. The start, stop, restart,
 * enable and disable commands call the service control, then watch lastServiceState until the
 * expected state appears or a timeout passes. StartPolling must have been called for those waits
 * to see fresh state. StopPolling and Dispose both cancel the loop through the shared
 * CancellationTokenSource.
 */
using System;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Input;
using VelsaVel.Services;
using VelsaVel.Services.ServiceControl;
using VelsaVel.Views;
using Sfcd.Utility;


namespace VelsaVel.ServiceControl.Views
{
    public sealed class ServiceControlViewModel : BaseViewModel, IDisposable
    {
        public ServiceControlViewModel(IWindowsServiceControl serviceControl)
            : this(privateCtor: default)
        {
            // The public constructor chains to the private one first, so all commands are created
            // before the service control is stored.
            this.serviceControl = serviceControl ?? throw new ArgumentNullException(nameof(serviceControl));
        }

        public void Dispose()
        {
            // Disposing only cancels and releases the polling token source; it can safely be
            // called after StopPolling.
            CloseServicePollCts();
        }

        public void StartPolling()
        {
            // Any running loop is cancelled first, so calling StartPolling twice leaves only one
            // loop running.
            CloseServicePollCts();
            this.servicePollCts = new CancellationTokenSource();
            // The loop starts at once and runs until its token is cancelled; the task is stored
            // but not awaited.
            this.servicePollTask = ServicePollAsync(this.servicePollCts.Token);
        }

        public void StopPolling()
        {
            CloseServicePollCts();
        }

        private void CloseServicePollCts()
        {
            // The token source is nulled after disposal, so repeated calls do nothing.
            if (this.servicePollCts is not null)
            {
                this.servicePollCts.Cancel();
                this.servicePollCts.Dispose();
                this.servicePollCts = null;
            }
        }

        public async Task ServicePollAsync(CancellationToken ct)
        {
            // Cancelling during the delay makes Task.Delay throw, so the loop task ends as
            // cancelled rather than by leaving the loop condition.
            while (!ct.IsCancellationRequested)
            {
                RefreshOnce();
                await Task.Delay(1000, ct).ContinueOnCapturedContext();
            }
        }

        public void RefreshOnce()
        {
            // Each call queries the service once and overwrites all status properties from that
            // one snapshot.
            var status = this.serviceControl.GetCurrentServiceStatus();
            this.ServiceName = status.ServiceName;
            this.ServiceStatus = status.WSServiceStatus.ToHumanString();

            this.StartServiceEnabled = status.CanStart;
            this.StopServiceEnabled = status.CanStop;
            // Restart follows CanStop, because it begins by stopping the service.
            this.RestartServiceEnabled = status.CanStop;

            this.EnableServiceEnabled = status.CanEnable;
            this.DisableServiceEnabled = status.CanDisable;

            // A service that can be disabled is shown as enabled (switch on); one that can be
            // neither enabled nor disabled gets an unchecked, inactive switch.
            if (status.CanEnable || status.CanDisable)
            {
                SetServiceEnabledSwitchState(status.CanDisable);
            }
            else
            {
                SetServiceEnabledSwitchState(null);
            }

            // Stored last, so PollStatusUntilAsync and ToggleServiceEnabled see the state all the
            // properties above were set from.
            this.lastServiceState = status;
        }

        private void SetServiceEnabledSwitchState(bool? state)
        {
            // A null value means "unknown": the switch is shown unchecked and cannot be used.
            if (state.HasValue)
            {
                this.ServiceEnabledSwitchChecked = state.Value;
                this.ServiceEnabledSwitchEnabled = true;
            }
            else
            {
                this.ServiceEnabledSwitchChecked = false;
                this.ServiceEnabledSwitchEnabled = false;
            }
        }

        /// <summary>
        /// Waits for a condition without querying the service itself; it only re-reads the state
        /// left by the polling loop. Returns true as soon as the condition holds and false after
        /// timeoutSeconds tries.
        /// </summary>
        private async Task<bool> PollStatusUntilAsync(int timeoutSeconds, Func<WindowsServiceState, bool> until)
        {
            // With timeoutSeconds 10, checks happen at about 0, 1.1, ... 9.9 seconds, and false is
            // returned after roughly 11 seconds.
            for (int i = 0; i < timeoutSeconds; i++)
            {
                var state = this.lastServiceState;
                if (until(state))
                    return true;

                await Task.Delay(1100).ContinueOnCapturedContext();
            }

            return false;
        }

        // Helpers
        private CancellationTokenSource servicePollCts;
        /// <summary>
        /// Null until RefreshOnce first runs.
        /// </summary>
        private WindowsServiceState lastServiceState;
        private Task servicePollTask;
        private readonly IWindowsServiceControl serviceControl;


        /// <summary>
        /// Each command's CanExecute reads its matching *Enabled property, whose setter re-queries
        /// the command whenever the value changes.
        /// </summary>
        private ServiceControlViewModel(Private privateCtor)
        {
            this.StartServiceCommand = new RelayCommand(StartService, () => this.StartServiceEnabled);
            this.StopServiceCommand = new RelayCommand(StopService, () => this.StopServiceEnabled);
            this.RestartServiceCommand = new RelayCommand(RestartService, () => this.RestartServiceEnabled);
            this.EnableServiceCommand = new RelayCommand(EnableService, () => this.EnableServiceEnabled);
            this.DisableServiceCommand = new RelayCommand(DisableService, () => this.DisableServiceEnabled);
            this.ToggleServiceEnabledCommand = new RelayCommand(ToggleServiceEnabled, () => this.ToggleServiceEnabledEnabled);
        }

        #region ServiceControl

        private string serviceName;
        /// <summary>
        /// Read-only
        /// </summary>
        public string ServiceName { get => this.serviceName; set => this.Set(nameof(this.ServiceName), ref this.serviceName, value); }
        private string serviceStatus;
        /// <summary>
        /// Read-only
        /// </summary>
        public string ServiceStatus { get => this.serviceStatus; set => this.Set(nameof(this.ServiceStatus), ref this.serviceStatus, value); }

        private bool serviceEnabledSwitchChecked;
        /// <summary>
        /// Read-only
        /// </summary>
        public bool ServiceEnabledSwitchChecked { get => this.serviceEnabledSwitchChecked; set => Set(nameof(this.ServiceEnabledSwitchChecked), ref this.serviceEnabledSwitchChecked, value); }
        private bool serviceEnabledSwitchEnabled;
        /// <summary>
        /// Read-only
        /// </summary>
        public bool ServiceEnabledSwitchEnabled { get => this.serviceEnabledSwitchEnabled; set => Set(nameof(this.ServiceEnabledSwitchEnabled), ref this.serviceEnabledSwitchEnabled, value); }

        private bool isEnabled;
        public bool IsEnabled { get => this.isEnabled; set => this.Set(nameof(this.IsEnabled), ref this.isEnabled, value); }

        public RelayCommand StartServiceCommand { get; }
        private async void StartService()
        {
            // IsEnabled is false for the whole operation, including the wait for the service to
            // reach its new state.
            this.IsEnabled = false;
            try
            {
                await this.serviceControl.StartServiceAsync().ContinueOnCapturedContext();
                // The wait's result is ignored; a start that does not finish in time simply ends
                // the operation.
                await this.PollStatusUntilAsync(10, s => s.IsRunning).ContinueOnCapturedContext();
            }
            finally
            {
                this.IsEnabled = true;
            }
        }

        public RelayCommand StopServiceCommand { get; }
        private async void StopService()
        {
            this.IsEnabled = false;
            try
            {
                await this.serviceControl.StopServiceAsync().ContinueOnCapturedContext();
                await this.PollStatusUntilAsync(10, s => s.WSServiceStatus.IsStopped()).ContinueOnCapturedContext();
            }
            finally
            {
                this.IsEnabled = true;
            }
        }

        public RelayCommand RestartServiceCommand { get; }
        private async void RestartService()
        {
            this.IsEnabled = false;
            try
            {
                await this.serviceControl.StopServiceAsync().ContinueOnCapturedContext();
                // If the service has not stopped within the timeout, the restart gives up instead
                // of starting a service that may still be running.
                if (!await this.PollStatusUntilAsync(10, s => s.WSServiceStatus.IsStopped()).ContinueOnCapturedContext())
                    return;   // It is still running, so do not try to start it!

                await this.serviceControl.StartServiceAsync().ContinueOnCapturedContext();
                await this.PollStatusUntilAsync(10, s => s.IsRunning).ContinueOnCapturedContext();
            }
            finally
            {
                this.IsEnabled = true;
            }
        }

        public RelayCommand EnableServiceCommand { get; }
        private async void EnableService()
        {
            this.IsEnabled = false;
            // The switch is made inactive while the startup type change is pending, so it cannot
            // be toggled again.
            this.SetServiceEnabledSwitchState(null);
            try
            {
                await this.serviceControl.SetServiceStartupAutomaticDelayedStartAsync().ContinueOnCapturedContext();
                this.SetServiceEnabledSwitchState(true);
            }
            catch
            {
                // On failure the switch goes back to disabled and the exception is rethrown from
                // this async void method.
                this.SetServiceEnabledSwitchState(false);
                throw;
            }
            finally
            {
                this.IsEnabled = true;
            }
        }

        public RelayCommand DisableServiceCommand { get; }
        private async void DisableService()
        {
            this.IsEnabled = false;
            this.SetServiceEnabledSwitchState(null);
            try
            {
                await this.serviceControl.SetServiceDisabledAsync().ContinueOnCapturedContext();
                this.SetServiceEnabledSwitchState(false);
            }
            catch
            {
                // On failure the switch goes back to enabled before rethrowing, mirroring
                // EnableService.
                this.SetServiceEnabledSwitchState(true);
                throw;
            }
            finally
            {
                this.IsEnabled = true;
            }
        }

        public RelayCommand ToggleServiceEnabledCommand { get; }
        private void ToggleServiceEnabled()
        {
            // Decides based on the last polled state; before the first poll there is nothing to
            // toggle, so it returns.
            var state = this.lastServiceState;
            if (state is null)
                return;

            // A service that can be enabled is taken as disabled now, so the toggle enables it; in
            // every other case it is disabled.
            if (state.CanEnable)
            {
                this.EnableService();
            }
            else
            {
                this.DisableService();
            }
        }

        private bool startServiceEnabled;
        public bool StartServiceEnabled
        {
            get => this.startServiceEnabled;
            set
            {
                // The same pattern repeats below: the command's CanExecute is re-queried only when
                // the stored value actually changes.
                if (this.Set(nameof(this.StartServiceEnabled), ref this.startServiceEnabled, value))
                    this.StartServiceCommand.NotifyCanExecuteChanged();
            }
        }
        private bool stopServiceEnabled;
        public bool StopServiceEnabled
        {
            get => this.stopServiceEnabled;
            set
            {
                if (this.Set(nameof(this.StopServiceEnabled), ref this.stopServiceEnabled, value))
                    this.StopServiceCommand.NotifyCanExecuteChanged();
            }
        }
        private bool restartServiceEnabled;
        public bool RestartServiceEnabled
        {
            get => this.restartServiceEnabled;
            set
            {
                if (this.Set(nameof(this.RestartServiceEnabled), ref this.restartServiceEnabled, value))
                    this.RestartServiceCommand.NotifyCanExecuteChanged();
            }
        }
        private bool enableServiceEnabled;
        public bool EnableServiceEnabled
        {
            get => this.enableServiceEnabled;
            set
            {
                if (this.Set(nameof(this.EnableServiceEnabled), ref this.enableServiceEnabled, value))
                    this.EnableServiceCommand.NotifyCanExecuteChanged();
            }
        }
        private bool disableServiceEnabled;
        public bool DisableServiceEnabled
        {
            get => this.disableServiceEnabled;
            set
            {
                if (this.Set(nameof(this.DisableServiceEnabled), ref this.disableServiceEnabled, value))
                    this.DisableServiceCommand.NotifyCanExecuteChanged();
            }
        }
        private bool toggleServiceEnabledEnabled;
        public bool ToggleServiceEnabledEnabled
        {
            get => this.toggleServiceEnabledEnabled;
            set
            {
                if (this.Set(nameof(this.ToggleServiceEnabledEnabled), ref this.toggleServiceEnabledEnabled, value))
                    this.ToggleServiceEnabledCommand.NotifyCanExecuteChanged();
            }
        }
        #endregion
    }
}
