/*
 * Coordinates the main window: it owns the child area view models (a single repair-orders area),
 * drives startup loading, update checks, auto refresh and data-source switches, and implements the
 * error dialog service. On Loaded it may check for updates, loads the created log, refreshes each
 * child in turn, and only then starts the auto-refresh timer. When the session's data source
 * changes, it resets the tab, retitles the window, and clears and reloads every child. Long
 * operations are bracketed by IncrementBusyDepth and DecrementBusyDepth, and child calls are
 * awaited one after another on the captured context.
 */
namespace VelsaVel.Views
{
    using System;
    using System.Diagnostics;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Threading;
    using JetBrains.Annotations;
    using MahApps.Metro.Controls.Dialogs;
    using VelsaVel.Config;
    using VelsaVel.Data.NoDb;
    using VelsaVel.Services;
    using VelsaVel.Services.ErrorLogging;
    using VelsaVel.Services.RepairOrderTracking;
    using VelsaVel.Services.DalrevoWebServices;
    using VelsaVel.Services.Uac;
    using VelsaVel.Services.UpdateChecker;
    using Sfcd.Utility;
    using RelayCommand = CommunityToolkit.Mvvm.Input.RelayCommand;

    public class MainViewModel : MasterBusyViewModel, IErrorDisplayService
    {
        /// <summary>
        /// Holds only the opening " (" and the version. GetWindowTitleText adds the closing
        /// parenthesis, with or without the administrator marker.
        /// </summary>
        private static readonly string _assemblyVersion = " (" + Assembly.GetExecutingAssembly().GetName().Version.ToString();
        /// <summary>
        /// A static flag shared by all instances. It detects an error dialog being requested while
        /// another one is still being handled.
        /// </summary>
        private static bool _isInExceptionHandler;
        private bool settingsButtonIsVisible;
        private string windowTitle;
        private readonly IDialogCoordinator dialogService;
        private readonly ICreatedLogService createdLogService;
        private readonly ITimerService timerService;
        private readonly IUpdateCheckerService updateCheckerService;
        private readonly IDalrevoDviWebServiceClient dalrevoWebService;
        private readonly IErrorLoggerService errorLogger;
        private readonly EffectiveConfig effectiveConfig;
        private readonly IDalrevoAreaViewModel[] childAreas;
        private int selectedTabIndex;

        /// <summary>
        /// Shows one error dialog at a time. A UserReadableException shows just its message with an
        /// OK button. Any other exception shows the formatted message with the report file path,
        /// plus buttons to copy the report text or open the report directory.
        /// </summary>
        public async Task ShowErrorMessageAsync([NotNull] SavedExceptionDetails details, CancellationToken cancellationToken = default)
        {
            if (details == null)
            {
                throw new ArgumentNullException(nameof(details));
            }

            var exception = details.Exception;
            // Re-entry means an error happened while another was being shown. Instead of stacking
            // dialogs, the process ends through FailFast with the full report in the failure
            // message.
            if (_isInExceptionHandler)
            {
                var failureMessage = exception.GetType().Name + " while already in HandleExceptionAsync. "
                    + "Message: \"" + exception.Message + "\", "
                    + "Report file name: \"" + details.ReportFile.FullName + "\". "
                    + "Report:\r\n\r\n" + details.Exception.WriteTo();
                Environment.FailFast(failureMessage, details.Exception);
            }

            _isInExceptionHandler = true;

            var settings = new MetroDialogSettings
            {
                AnimateHide = true,
                AnimateShow = true,
                CancellationToken = cancellationToken,
                OwnerCanCloseWithDialog = true,
            };

            var style = MessageDialogStyle.Affirmative;
            string message;
            if (exception is UserReadableException e)
            {
                message = e.Message;
            }
            else
            {
                message = Resources.ErrorDialogFormat.Fmt(details.HumanReadableMessage, exception.Message, details.ReportFile.FullName);
                style = MessageDialogStyle.AffirmativeAndNegativeAndSingleAuxiliary;
                settings.NegativeButtonText = "Copy error details";
                settings.FirstAuxiliaryButtonText = "Open log folder";
            }

            // Busy indication is suspended while the dialog is open and resumed in finally, even
            // if showing the dialog throws.
            this.SuspendBusyIndication();
            try
            {
                var action = await this.dialogService.ShowMessageAsync(
                    this,
                    "DALREVO Connector Error",
                    message,
                    style,
                    settings).ContinueOnCapturedContext();
                switch (action)
                {
                    case MessageDialogResult.Negative:
                        try
                        {
                            Clipboard.SetText(details.ReportText, TextDataFormat.UnicodeText);
                        }
                        catch (COMException error) when (error.ErrorCode.ToUInt32() == 0x800401D0)
                        {
                            var text = "Error details could not be copied to the clipboard: {0}".Fmt(error.Message);
                            await this.dialogService.ShowMessageAsync(
                                this,
                                "DALREVO Connector Error",
                                text,
                                MessageDialogStyle.Affirmative).ContinueOnCapturedContext();
                        }

                        break;
                    case MessageDialogResult.FirstAuxiliary:
                        // Process.Start can return null when no new process is started, hence the
                        // conditional Dispose.
                        Process.Start(details.ReportDirectory.FullName)?.Dispose();
                        break;
                }
            }
            finally
            {
                this.ResumeBusyIndication();
            }

            // Cleared after the dialog and any follow-up action finish, so the next error can be
            // shown normally.
            _isInExceptionHandler = false;
        }

        // Open DALREVO ---------------

        public RelayCommand OpenDalrevoCommand { get; }

        public void OpenDalrevo()
        {
            VelsaVelApplication.OpenUri(this.effectiveConfig.DalrevoUrlHome);
        }

        // Startup ------------------

        public async Task CheckForUpdateAsync(bool verbose, bool promptOptional, CancellationToken cancellationToken)
        {
            // Unless verbose, checks at most once per 7 days. If the last check was 3 days ago,
            // LastCheckForUpdatesUtc is later than now minus 7 days, so the method returns without
            // calling the service. Verbose checks always run.
            if (!verbose && this.updateCheckerService.LastCheckForUpdatesUtc > DateTime.UtcNow.AddDays(-7))
            {
                return;
            }

            DalrevoUpdateResult result;
            this.IncrementBusyDepth("Checking for updates...");
            try
            {
                result = await this.updateCheckerService
                    .CheckForUpdateAsync(VelsaVelApplication.CurrentVersion, this.effectiveConfig.TargetSystem, cancellationToken)
                    .ContinueOnCapturedContext();
            }
            finally
            {
                // Decrementing in finally keeps the busy depth balanced if the service call throws
                // or is cancelled.
                this.DecrementBusyDepth();
            }

            // The result is handled after the busy depth is released, so any update dialog appears
            // with no busy message outstanding.
            await this.HandleUpdateResultAsync(result, verbose, promptOptional).ContinueOnCapturedContext();
        }

        public RelayCommand LoadedEventCommand { get; }

        /// <summary>
        /// Runs once the window is loaded. First comes a silent update check when configured, then
        /// the log load and child refreshes under one busy bracket.
        /// </summary>
        public async void LoadedEvent()
        {
            if (this.effectiveConfig.CheckForUpdates)
            {
                await this.CheckForUpdateAsync(false, false, default).ContinueOnCapturedContext();
            }

            this.IncrementBusyDepth("Loading...");
            try
            {
                await this.createdLogService.LoadAsync().ContinueOnCapturedContext();

                // Children are refreshed one after another in childAreas order, not in parallel.
                foreach (var child in this.childAreas)
                {
                    await child.RefreshAsync().ContinueOnCapturedContext();
                }
            }
            catch (Exception error)
            {
                // On failure the error is logged and shown and the method returns early, so the
                // auto-refresh timer is not started. The finally block still decrements the busy
                // depth.
                var details = this.errorLogger.SaveException(
                    true, Resources.MainWindow_Error_Loaded, error);
                await this.ShowErrorMessageAsync(details).ContinueOnCapturedContext();
                return;
            }
            finally
            {
                this.DecrementBusyDepth();
            }

            // The timer starts only after the initial load has succeeded.
            if (this.effectiveConfig.AutoRefreshEnabled)
            {
                this.timerService.StartTimer(this.AutoRefreshTimerId);
            }
        }

        public RelayCommand ClosingEventCommand { get; }

        /// <summary>
        /// Tells every child area, in order, that the window is closing.
        /// </summary>
        public void ClosingEvent()
        {
            foreach (var child in this.childAreas)
            {
                child.Closing();
            }
        }

        // Simple properties -------------------

        public bool SettingsButtonIsVisible
        {
            get => this.settingsButtonIsVisible;
            set => this.Set(nameof(this.SettingsButtonIsVisible), ref this.settingsButtonIsVisible, value);
        }

        public string WindowTitle
        {
            get => this.windowTitle;
            set => this.Set(nameof(this.WindowTitle), ref this.windowTitle, value);
        }

        // Tabs --------------------------------

        public int SelectedTabIndex
        {
            get => this.selectedTabIndex;
            set
            {
                // The toolbar visibility and the children are notified only when Set reports that
                // the index actually changed.
                if (this.Set(nameof(this.SelectedTabIndex), ref this.selectedTabIndex, value))
                {
                    this.RaisePropertyChanged(nameof(this.RepairOrdersToolBarVisible));

                    foreach (var child in this.childAreas)
                    {
                        child.ActiveAreaChanged();
                    }
                }
            }
        }

        // Auto refresh ------------

        public int AutoRefreshTimerId { get; }

        // Initialization ------------

        public MainViewModel(
            [NotNull] IDataSessionAccessor sessions,
            [NotNull] IDialogCoordinator dialogService,
            [NotNull] ICreatedLogService createdLogService,
            [NotNull] ITimerService timerService,
            [NotNull] IUpdateCheckerService updateCheckerService,
            [NotNull] IDalrevoDviWebServiceClient dalrevoWebService,
            [NotNull] IErrorLoggerService errorLogger,
            [NotNull] EffectiveConfig effectiveConfig)
        {
            // sessions is checked explicitly because only its Main session is kept. The other
            // dependencies are checked as they are assigned.
            if (sessions == null)
            {
                throw new ArgumentNullException(nameof(sessions));
            }

            this.Session = sessions.Main;
            this.dialogService = dialogService ?? throw new ArgumentNullException(nameof(dialogService));
            this.createdLogService = createdLogService ?? throw new ArgumentNullException(nameof(createdLogService));
            this.timerService = timerService ?? throw new ArgumentNullException(nameof(timerService));
            this.updateCheckerService = updateCheckerService ?? throw new ArgumentNullException(nameof(updateCheckerService));
            this.dalrevoWebService = dalrevoWebService ?? throw new ArgumentNullException(nameof(dalrevoWebService));
            this.errorLogger = errorLogger ?? throw new ArgumentNullException(nameof(errorLogger));
            this.effectiveConfig = effectiveConfig ?? throw new ArgumentNullException(nameof(effectiveConfig));

            // Registers the callback now, but the timer is started only by LoadedEvent. The
            // configured interval is multiplied by 1000, so 60 becomes 60000.
            this.AutoRefreshTimerId = this.timerService.Add(effectiveConfig.AutoRefreshInterval * 1000, this.AutoRefreshTick);

            // Session must be assigned before this subscription and before GetWindowTitleText
            // below, because both read it.
            this.Session.DataSourceChanged += this.OnSessionDataSourceChanged;

            // Setup command handlers.
            this.WindowTitle = this.GetWindowTitleText();
            this.LoadedEventCommand = new RelayCommand(this.LoadedEvent);
            this.ClosingEventCommand = new RelayCommand(this.ClosingEvent);
            this.OpenDalrevoCommand = new RelayCommand(this.OpenDalrevo);

            // Assigned to the field directly, so no property-change notification is raised during
            // construction.
            this.settingsButtonIsVisible = effectiveConfig.ShowSettingsButton;

            // Receives this view model, the session and the services. It is the only entry in
            // childAreas, so every loop over children in this class reaches just this area.
            this.RepairOrdersViewModel = new RepairOrdersViewModel(
                this, this.Session, createdLogService, this.errorLogger, this, this.dalrevoWebService, effectiveConfig);

            // Note: These are also the tabs the user sees.
            this.childAreas = new IDalrevoAreaViewModel[]
            {
                this.RepairOrdersViewModel,
            };
        }

        private string GetWindowTitleText()
        {
            // Example: with a data source whose WindowTitleName is "Main" and no elevation, the
            // title resource is followed by " Main (", the assembly version and ")". With no data
            // source the name part is dropped, and when running as administrator the ending
            // becomes ", Administrator)".
            var versionName = this.Session.DataSource is NoDataSource ? string.Empty : " " + this.Session.DataSource.WindowTitleName;
            var version = _assemblyVersion;
            var administrator = UacHelper2.IsRunAsAdmin() ? ", Administrator)" : ")";
            return Resources.MainWindow_Title + versionName + version + administrator;
        }

        /// <summary>
        /// Runs whenever the session's data source is swapped. It goes back to the first tab (which
        /// notifies children if the tab changed), refreshes the title, then clears and reloads each
        /// child in turn under one busy bracket.
        /// </summary>
        private async void OnSessionDataSourceChanged(object sender, EventArgs a)
        {
            this.IncrementBusyDepth("Loading...");

            try
            {
                this.SelectedTabIndex = 0;
                this.WindowTitle = this.GetWindowTitleText();
                foreach (var child in this.childAreas)
                {
                    child.ClearState();
                    await child.RefreshAsync().ContinueOnCapturedContext();
                }
            }
            catch (Exception error)
            {
                // Errors are logged and shown rather than rethrown, because an async void handler
                // has no caller to observe them.
                var details = this.errorLogger.SaveException(
                    true, Resources.MainWindow_Error_Loaded, error, "MainViewModel.OnSessionDataSourceChanged");
                await this.ShowErrorMessageAsync(details).ContinueOnCapturedContext();
            }
            finally
            {
                this.DecrementBusyDepth();
            }
        }

        public DataSession Session { get; }

        public RepairOrdersViewModel RepairOrdersViewModel { get; }

        public Visibility RepairOrdersToolBarVisible
        {
            get
            {
                // The repair-orders toolbar belongs to the first tab. Any other index collapses
                // it.
                if (this.SelectedTabIndex != 0)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        /// <summary>
        /// timerId is not used. Each child's tick is awaited in turn, so a slow child delays the
        /// next one.
        /// </summary>
        private async void AutoRefreshTick(int timerId)
        {
            foreach (var child in this.childAreas)
            {
                await child.AutoRefreshTimerTickAsync().ContinueOnCapturedContext();
            }
        }

        private async Task HandleUpdateResultAsync(DalrevoUpdateResult result, bool verbose, bool promptOptional)
        {
            // With promptOptional set, optional updates prompt too; otherwise only UpdateAvailable
            // prompts. For example, an UpdateAvailableOptional result prompts only when
            // promptOptional is true, and otherwise its description is shown only if verbose.
            var shouldPrompt = promptOptional
                ? result.Status == DalrevoUpdateStatus.UpdateAvailableOptional || result.Status == DalrevoUpdateStatus.UpdateAvailable
                : result.Status == DalrevoUpdateStatus.UpdateAvailable;

            if (shouldPrompt)
            {
                var upgradeAction = await this.dialogService.ShowMessageAsync(
                    this,
                    "DALREVO Connector Update",
                    result.Description,
                    MessageDialogStyle.AffirmativeAndNegative).ContinueOnCapturedContext();

                // Accepting opens the installer URI and then shuts the application down straight
                // away.
                if (upgradeAction == MessageDialogResult.Affirmative)
                {
                    VelsaVelApplication.OpenUri(result.LatestVersion.InstallerUri.ToString());
                    Application.Current.Shutdown();
                }
            }
            else if (verbose)
            {
                await this.dialogService.ShowMessageAsync(
                    this,
                    "DALREVO Connector Update",
                    result.Description,
                    MessageDialogStyle.Affirmative).ContinueOnCapturedContext();
            }
        }
    }
}
