/*
 * Acts as the main window's view model, building the status, configuration and service-control
 * child view models from injected services. It wires the window's Loaded, Closing and Refresh
 * commands to those children. Loaded starts the first event-log load and one-second service
 * polling, Closing stops that polling, and Refresh reruns both once. It also serves as the error
 * display service: it shows an exception dialog with copy and open-folder actions, and it ends the
 * process if a second error arrives while one is still being handled. The window title carries the
 * assembly version and an administrator marker.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using CommunityToolkit.Mvvm.Input;
using MahApps.Metro.Controls.Dialogs;
using VelsaVel.Data;
using VelsaVel.Data.SqlServer;
using VelsaVel.Services.ErrorLogging;
using VelsaVel.Services.Uac;
using VelsaVel.Views;
using Sfcd.Utility;

namespace VelsaVel.ServiceControl
{
    public sealed class MainViewModel : MasterBusyViewModel, IDisposable, IServiceControlMainViewModel, IErrorDisplayService
    {
        private readonly IDialogCoordinator dialogService;
        private readonly IWindowsServiceControl serviceControl;

        private bool isLoaded;
        private static bool _isInExceptionHandler;

        private string windowTitle;
        private int selectedTabIndex;
        private bool refreshEnabled;

        /// <summary>
        /// Chains to the private constructor first, so the commands exist before any setter here
        /// runs. Every dependency is null-checked, but only the dialog coordinator and service
        /// control are kept in fields; the rest go straight to the child view models.
        /// </summary>
        public MainViewModel(
            IDataService dataSvc,
            IDialogCoordinator dialogService,
            IWindowsServiceControl serviceControl,
            IEventLogService eventLogService,
            ISqlServerUtilityService sqlServerUtility,
            ISqlServerTester sqlServerTester,
            IErrorLoggerService errorLogger)
            : this(default(Private))
        {
            if (dataSvc is null)
            {
                throw new ArgumentNullException(nameof(dataSvc));
            }

            if (dialogService is null)
            {
                throw new ArgumentNullException(nameof(dialogService));
            }

            if (serviceControl is null)
            {
                throw new ArgumentNullException(nameof(serviceControl));
            }

            if (eventLogService is null)
            {
                throw new ArgumentNullException(nameof(eventLogService));
            }

            if (sqlServerUtility is null)
            {
                throw new ArgumentNullException(nameof(sqlServerUtility));
            }

            if (sqlServerTester is null)
            {
                throw new ArgumentNullException(nameof(sqlServerTester));
            }

            if (errorLogger is null)
            {
                throw new ArgumentNullException(nameof(errorLogger));
            }

            this.dialogService = dialogService;
            this.serviceControl = serviceControl;

            // Shown until Loaded sets the title again without the Loading... suffix.
            WindowTitle = GetWindowTitleText() + " Loading...";

            StatusAreaVM = new StatusAreaViewModel(eventLogService);
            // Receives this instance, which implements IServiceControlMainViewModel and
            // IErrorDisplayService.
            ConfigurationAreaVM = new ConfigurationAreaViewModel(this, dialogService, serviceControl, sqlServerUtility, sqlServerTester, errorLogger, dataSvc);
            ServiceControlVM = new ServiceControlViewModel(serviceControl);
        }

        /// <summary>
        /// Only the service-control child is disposed, which cancels its polling loop.
        /// </summary>
        public void Dispose()
        {
            ServiceControlVM.Dispose();
        }

        private string GetWindowTitleText()
        {
            var title = Resources.WindowTitle;
            var version = _assemblyVersion;
            var isAdmin = UacHelper2.IsRunAsAdmin()
                ? ", Administrator)"
                : ")";

            return title + version + isAdmin;
        }

        public StatusAreaViewModel StatusAreaVM { get; }

        public ConfigurationAreaViewModel ConfigurationAreaVM { get; }

        public ServiceControlViewModel ServiceControlVM { get; }

        /// <summary>
        /// Refills the existing bound collection in place, since ConfigurationNames has no setter
        /// to swap it.
        /// </summary>
        void IServiceControlMainViewModel.SetConfigurationNamesFilterList(IReadOnlyList<string> configNames)
        {
            var target = this.StatusAreaVM.ConfigurationNames;

            target.Clear();
            foreach (var configName in configNames)
            {
                target.Add(configName);
            }
        }

        public async Task ShowErrorMessageAsync(SavedExceptionDetails details, CancellationToken cancellationToken = default)
        {
            if (details is null)
            {
                throw new ArgumentNullException(nameof(details));
            }

            var ex = details.Exception;
            // Reentry guard: if another error reaches here while a previous dialog is still being
            // handled, the process is terminated with the full report instead of stacking dialogs.
            if (_isInExceptionHandler)
            {
                var exceptionText = ex.WriteTo();
                Environment.FailFast(
                    $"{ex.GetType().Name} while already in HandleExceptionAsync. Message: \"{ex.Message}\", Report file name: \"{details.ReportFile.FullName}\". Report:\r\n\r\n{exceptionText}",
                    details.Exception);
            }

            _isInExceptionHandler = true;

            var message = default(string);
            var dialogSettings = new MetroDialogSettings();
            var style = MessageDialogStyle.Affirmative;

            // User-readable exceptions show just their message with an OK button; any other
            // exception gets the report summary plus Copy and Open-folder buttons.
            if (details.Exception is UserReadableException userException)
            {
                message = userException.Message;
            }
            else
            {
                message = Resources.ErrorDialogFormat.Fmt(details.HumanReadableMessage, ex.Message, details.ReportFile.FullName);

                style = MessageDialogStyle.AffirmativeAndNegativeAndSingleAuxiliary;

                dialogSettings.NegativeButtonText = "Copy error details";
                dialogSettings.FirstAuxiliaryButtonText = "Open log folder";
            }

            // Busy indication is paused while the dialog is up and resumed in finally, even if
            // showing the dialog throws.
            SuspendBusyIndication();
            try
            {
                // ConfigureAwait(true) returns to the UI thread, which the clipboard call below
                // needs because WPF clipboard access must run on an STA thread.
                var result = await dialogService.ShowMessageAsync(this, "VelsaVel Error", message, style, dialogSettings).ConfigureAwait(true);

                switch (result)
                {
                    case MessageDialogResult.Negative:
                        // Copy report text to the clipboard.
                        Clipboard.SetText(details.ReportText, System.Windows.TextDataFormat.UnicodeText);
                        break;
                    case MessageDialogResult.FirstAuxiliary:
                        // Open the log folder for the user.
                        var quotedDirName = "\"" + details.ReportDirectory.FullName + "\"";
                        var psi = new ProcessStartInfo("explorer.exe", quotedDirName);
                        psi.UseShellExecute = true;

                        // Disposing the Process object only releases its handle, and explorer
                        // keeps running; using also accepts a null return from Process.Start.
                        using (var p = Process.Start(psi))
                        {
                            // Nothing.
                        }

                        break;
                }

                _isInExceptionHandler = false;
            }
            finally
            {
                ResumeBusyIndication();
            }
        }


        /// <summary>
        /// RefreshCommand's can-execute reads RefreshEnabled, which starts false, so Refresh is
        /// unavailable until Loaded finishes.
        /// </summary>
        private MainViewModel(Private privateCtor)
        {
            LoadedCommand = new RelayCommand(Loaded);
            ClosingCommand = new RelayCommand(Closing);
            RefreshCommand = new RelayCommand(Refresh, () => RefreshEnabled);
        }

        /// <summary>
        /// Computed once per process; GetWindowTitleText supplies the closing parenthesis.
        /// </summary>
        private static readonly string _assemblyVersion = " (" + Assembly.GetExecutingAssembly().GetName().Version.ToString();

        public string WindowTitle { get => windowTitle; set => SetValue(ref windowTitle, value); }

        public int SelectedTabIndex { get => selectedTabIndex; set => SetValue(ref selectedTabIndex, value); }

        #region LoadedCommand

        public RelayCommand LoadedCommand { get; }

        private async void Loaded()
        {
            // WPF can raise Loaded more than once for a window, so the setup below runs only the
            // first time.
            if (isLoaded)
            {
                return;
            }

            isLoaded = true;

            // Opens tab 0 when the service configuration file exists, otherwise tab 1.
            if (ConfigurationAreaVM.WindowsServiceConfigFileExists)
            {
                SelectedTabIndex = 0;
            }
            else
            {
                SelectedTabIndex = 1;
            }

            this.WindowTitle = GetWindowTitleText();

            // The event load is started but awaited only after polling begins, so the two run
            // together. RefreshEnabled turns on after this first load ends, so Refresh cannot
            // start a second RefreshEventsAsync, which throws if one is still in flight.
            var refreshEventsTask = StatusAreaVM.RefreshEventsAsync();

            ServiceControlVM.StartPolling();

            await refreshEventsTask.ConfigureAwait(true);

            RefreshEnabled = true;
        }

        #endregion // LoadedCommand

        #region ClosingCommand

        public RelayCommand ClosingCommand { get; }

        private void Closing()
        {
            ServiceControlVM.StopPolling();
        }

        #endregion // ClosingCommand

        #region RefreshCommand

        public RelayCommand RefreshCommand { get; }

        /// <summary>
        /// The command disables itself for the duration so repeated clicks can't overlap event
        /// loads; RefreshOnce runs synchronously while the load proceeds.
        /// </summary>
        private async void Refresh()
        {
            RefreshEnabled = false;

            try
            {
                var refreshEventsTask = StatusAreaVM.RefreshEventsAsync();

                ServiceControlVM.RefreshOnce();

                await refreshEventsTask.ConfigureAwait(true);
            }
            finally
            {
                RefreshEnabled = true;
            }
        }

        public bool RefreshEnabled
        {
            get => refreshEnabled;
            set
            {
                // Only a real change raises NotifyCanExecuteChanged, making bound controls
                // re-query the can-execute lambda.
                if (SetValue(ref refreshEnabled, value))
                {
                    RefreshCommand.NotifyCanExecuteChanged();
                }
            }
        }

        #endregion // RefreshCommand
    }
}
