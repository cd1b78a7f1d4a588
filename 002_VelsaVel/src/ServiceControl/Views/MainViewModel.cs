/*
 * Serves as the main window's view model: it builds the status area, configuration area and
 * service control view models, and coordinates their start-up and refresh. The public constructor
 * checks its dependencies, then chains to a private constructor that creates the commands. Loaded
 * picks the start tab, starts the service status polling and awaits the first event-log refresh
 * before enabling Refresh. Closing stops polling, and Dispose tears it down. Errors go through
 * ShowErrorMessageAsync, which shows a dialog and uses a static flag to end the process if another
 * error arrives while a dialog is already open.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using CommunityToolkit.Mvvm.Input;
using MahApps.Metro.Controls.Dialogs;
using VelsaVel.Data;
using VelsaVel.Data.SqlServer;
using VelsaVel.Services;
using VelsaVel.Services.ErrorLogging;
using VelsaVel.Services.ServiceControl;
using VelsaVel.Services.Uac;
using VelsaVel.Services.WindowsEventLog;
using VelsaVel.Views;
using Sfcd.Utility;


namespace VelsaVel.ServiceControl.Views
{
    /// <summary>
    /// Besides being the window's data context, it serves as the error display and as the main view
    /// model for the configuration area, which receives this instance.
    /// </summary>
    public sealed class MainViewModel : MasterBusyViewModel, IDisposable, IServiceControlMainViewModel, IErrorDisplayService
    {
        public MainViewModel(IDataService dataSvc,
                             IDialogCoordinator dialogService,
                             IWindowsServiceControl serviceControl,
                             IEventLogService eventLogService,
                             Data.SqlServer.ISqlServerUtilityService sqlServerUtility,
                             ISqlServerTester sqlServerTester,
                             IErrorLoggerService errorLogger,
                             IConfigurationImporterService configurationImporter)
            : this(privateCtor: default)
        {
            if (dataSvc is null)
                throw new ArgumentNullException(nameof(dataSvc));
            if (dialogService is null)
                throw new ArgumentNullException(nameof(dialogService));
            if (serviceControl is null)
                throw new ArgumentNullException(nameof(serviceControl));
            if (eventLogService is null)
                throw new ArgumentNullException(nameof(eventLogService));
            if (sqlServerUtility is null)
                throw new ArgumentNullException(nameof(sqlServerUtility));
            if (sqlServerTester is null)
                throw new ArgumentNullException(nameof(sqlServerTester));
            if (errorLogger is null)
                throw new ArgumentNullException(nameof(errorLogger));
            if (configurationImporter is null)
                throw new ArgumentNullException(nameof(configurationImporter));

            this.dialogService = dialogService;
            this.serviceControl = serviceControl;

            // Shown until Loaded replaces it with the plain title.
            this.WindowTitle = GetWindowTitleText() + " Loading...";

            this.StatusAreaVM = new StatusAreaViewModel(eventLogService);
            this.ConfigurationAreaVM = new ConfigurationAreaViewModel(this, dialogService, serviceControl, sqlServerUtility, sqlServerTester, errorLogger, dataSvc, configurationImporter);
            this.ServiceControlVM = new ServiceControlViewModel(serviceControl);
        }

        /// <summary>
        /// Only the service control view model is disposed, which cancels its status polling.
        /// </summary>
        public void Dispose()
        {
            this.ServiceControlVM.Dispose();
        }

        /// <summary>
        /// Starts with " (" and leaves the parenthesis open; GetWindowTitleText closes it, so this
        /// value should not be used on its own.
        /// </summary>
        private static readonly string _assemblyVersion = " (" + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();

        private string GetWindowTitleText()
        {
            // The result is the resource title, then " (", the assembly version, and either ",
            // Administrator)" or just ")" depending on whether the process runs elevated.
            return Resources.WindowTitle + _assemblyVersion + (UacHelper2.IsRunAsAdmin() ? ", Administrator)" : ")");
        }

        #region Presentation

        public StatusAreaViewModel StatusAreaVM { get; }
        public ConfigurationAreaViewModel ConfigurationAreaVM { get; }
        public ServiceControlViewModel ServiceControlVM { get; }

        void IServiceControlMainViewModel.SetConfigurationNamesFilterList(IReadOnlyList<string> configNames)
        {
            // The existing collection is cleared and refilled rather than replaced, so anything
            // holding a reference to it sees the new names.
            var configNamesObservable = this.StatusAreaVM.ConfigurationNames;

            configNamesObservable.Clear();
            foreach (var cn in configNames)
                configNamesObservable.Add(cn);
        }

        public async Task ShowErrorMessageAsync(SavedExceptionDetails details, CancellationToken cancellationToken = default)
        {
            if (details is null)
                throw new ArgumentNullException(nameof(details));

            var ex = details.Exception;
            // A second error that arrives while a dialog is still open ends the process at once,
            // with the exception report as the failure message.
            if (_isInExceptionHandler)
            {
                string report = details.Exception.WriteTo();
                Environment.FailFast("{0} while already in HandleExceptionAsync. Message: \"{1}\", Report file name: \"{2}\". Report:\r\n\r\n{3}".FmtInv(ex.GetType().Name, ex.Message, details.ReportFile.FullName, report), details.Exception);
            }

            // Cleared only after the dialog has returned and its chosen action has run.
            _isInExceptionHandler = true;
            string message;
            var settings = new MetroDialogSettings();
            var style = MessageDialogStyle.Affirmative;
            // User-readable exceptions show just their message with a single OK button; every
            // other exception adds the report file path and two extra buttons.
            if (ex is UserReadableException)
            {
                message = ex.Message;
            }
            else
            {
                message = Resources.ErrorDialogFormat.Fmt(details.HumanReadableMessage, ex.Message, details.ReportFile.FullName);
                style = MessageDialogStyle.AffirmativeAndNegativeAndSingleAuxiliary;
                settings.NegativeButtonText = "Copy error details";
                settings.FirstAuxiliaryButtonText = "Open log folder";
            }

            // Avoid busy indication since we will show popups as a reaction to a busy indication:
            this.SuspendBusyIndication();
            try
            {
                // Awaited on the captured context because the button handlers below use the
                // clipboard and start a process from the UI thread.
                var result = await this.dialogService.ShowMessageAsync(this, "DALREVO Connector Error", message, style, settings).ContinueOnCapturedContext();
                if (result == MessageDialogResult.Negative)
                {
                    // The Negative button is labelled "Copy error details", so it maps to copying
                    // the full report text.
                    Clipboard.SetText(details.ReportText, TextDataFormat.UnicodeText);
                }
                else if (result == MessageDialogResult.FirstAuxiliary)
                {
                    // The directory path is quoted so that a path with spaces reaches Explorer as
                    // one argument.
                    string dirName = "\"" + details.ReportDirectory.FullName + "\"";
                    var psi = new ProcessStartInfo("explorer.exe", dirName) { UseShellExecute = true };
                    // The using declaration disposes the Process object at the end of this block;
                    // the Explorer window itself keeps running.
                    using var proc = Process.Start(psi);
                }

                _isInExceptionHandler = false;
            }
            finally
            {
                // Runs even if the dialog throws, so busy indication is never left suspended.
                this.ResumeBusyIndication();
            }
        }

        #endregion

        #region Busy commands (action/wait)

        private readonly IDialogCoordinator dialogService;
        private readonly IWindowsServiceControl serviceControl;
        /// <summary>
        /// Static, so the re-entry guard is shared by every instance in the process.
        /// </summary>
        private static bool _isInExceptionHandler = false;

        #endregion

        #region Commands scope independent

        /// <summary>
        /// Creates the three commands; Refresh can execute only while RefreshEnabled is true, which
        /// is false until Loaded completes.
        /// </summary>
        private MainViewModel(Private privateCtor)
        {
            this.LoadedCommand = new RelayCommand(Loaded);
            this.ClosingCommand = new RelayCommand(Closing);
            this.RefreshCommand = new RelayCommand(Refresh, () => this.RefreshEnabled);
        }

        private bool isLoaded = false;
        private string windowTitle;
        public string WindowTitle { get => this.windowTitle; set => this.Set(nameof(this.WindowTitle), ref this.windowTitle, value); }

        private int selectedTabIndex;
        public int SelectedTabIndex { get => this.selectedTabIndex; set => this.Set(nameof(this.SelectedTabIndex), ref this.selectedTabIndex, value); }

        public RelayCommand LoadedCommand { get; }
        private async void Loaded()
        {
            if (this.isLoaded)
                return;

            this.isLoaded = true;

            // If the service configuration file exists, the configuration tab (index 0) opens
            // first; otherwise the status and logs tab (index 1) does.
            if (this.ConfigurationAreaVM.WindowsServiceConfigFileExists)
            {
                this.SelectedTabIndex = 0;   // switch to ConfigurationArea if the service config file exists
            }
            else
            {
                this.SelectedTabIndex = 1;   // switch to Status&Logs if the service config file does not exist
            }

            this.WindowTitle = GetWindowTitleText();

            // Initial data retrieval:
            var initialReloadOfStatusAreaTask = this.StatusAreaVM.RefreshEventsAsync();
            // Polling starts while the event refresh is still running, so both proceed at the same
            // time.
            this.ServiceControlVM.StartPolling();

            // Wait for reload of status area to complete, so the user can see a startup error in downstream calls:
            await initialReloadOfStatusAreaTask.ContinueOnCapturedContext();
            // Refresh becomes available only after the first event load has finished, which also
            // stops it from overlapping that load.
            this.RefreshEnabled = true;
        }

        public RelayCommand ClosingCommand { get; }
        private void Closing()
        {
            this.ServiceControlVM.StopPolling();
        }

        public RelayCommand RefreshCommand { get; }
        private async void Refresh()
        {
            // Disabling first stops a second Refresh from starting while this one is still
            // awaited.
            this.RefreshEnabled = false;
            try
            {
                var refreshStatusAreaTask = this.StatusAreaVM.RefreshEventsAsync();
                // Takes one synchronous service status reading while the event refresh runs in the
                // background.
                this.ServiceControlVM.RefreshOnce();
                await refreshStatusAreaTask.ContinueOnCapturedContext();
            }
            finally
            {
                // Re-enabled in finally, so a failed refresh does not leave the command disabled
                // for good.
                this.RefreshEnabled = true;
            }
        }

        private bool refreshEnabled = false;
        public bool RefreshEnabled
        {
            get => this.refreshEnabled;
            set
            {
                // The command's CanExecute is re-queried only when the value actually changes.
                if (this.Set(nameof(this.RefreshEnabled), ref this.refreshEnabled, value))
                    this.RefreshCommand.NotifyCanExecuteChanged();
            }
        }

        #endregion
    }
}
