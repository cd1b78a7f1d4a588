/*
 * Backs the service-control screen where the connector service's configuration file is edited as a
 * list of named configuration items. The constructor asks the Windows service control for the
 * service state and keeps either the configuration file path or an error text for the status line.
 * When the view loads, the file is read into one ConfigurationItemViewModel per stored
 * configuration, or a single blank item is added if there is no file or no resolvable path. Every
 * change to ConfigurationItems pushes a sorted list of names to the main view model. Saving writes
 * only the items that pass validation, after checking that their names are unique and copying any
 * existing file to a backup.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MahApps.Metro.Controls.Dialogs;
using Microsoft.Practices.ServiceLocation;
using VelsaVel.Config;
using VelsaVel.Data;
using VelsaVel.Data.SqlServer;
using VelsaVel.Services;
using VelsaVel.Services.ErrorLogging;

using VelsaVel.Views;
using Sfcd.Utility;

namespace VelsaVel.ServiceControl
{
    public partial class ConfigurationAreaViewModel : MasterBusyViewModel
    {
        private const string DIALOG_TITLE = "DALREVO Connector Configuration";
        private readonly IServiceControlMainViewModel main;
        private readonly IWindowsServiceControl serviceControl;
        private readonly IDialogCoordinator dialogService;
        private readonly ISqlServerUtilityService sqlServerUtility;
        private readonly ISqlServerTester sqlServerTester;
        private readonly IErrorLoggerService errorLogger;
        private readonly IDataService dataService;
        private readonly FileInfo? windowsServiceConfigurationFile;
        private bool isLoaded;
        /// <summary>
        /// Counter used only to number blank items; Interlocked.Increment returns the new value, so
        /// the first blank item is "New configuration 1", the next "New configuration 2", and
        /// numbers are not reused after an item is removed.
        /// </summary>
        private int configurationNameSeed = 0;

        /// <summary>
        /// Chains to the private constructor first, so the commands exist before the dependencies
        /// are checked and assigned.
        /// </summary>
        public ConfigurationAreaViewModel(
            IServiceControlMainViewModel main,
            IDialogCoordinator dialogService,
            IWindowsServiceControl serviceControl,
            ISqlServerUtilityService sqlServerUtility,
            ISqlServerTester sqlServerTester,
            IErrorLoggerService errorLogger,
            IDataService dataService)
            : this(default(Private))
        {
            this.main = main ?? throw new ArgumentNullException(nameof(main));
            this.dialogService = dialogService ?? throw new ArgumentNullException(nameof(dialogService));
            this.serviceControl = serviceControl ?? throw new ArgumentNullException(nameof(serviceControl));
            this.sqlServerUtility = sqlServerUtility ?? throw new ArgumentNullException(nameof(sqlServerUtility));
            this.sqlServerTester = sqlServerTester ?? throw new ArgumentNullException(nameof(sqlServerTester));
            this.errorLogger = errorLogger ?? throw new ArgumentNullException(nameof(errorLogger));
            this.dataService = dataService ?? throw new ArgumentNullException(nameof(dataService));

            // Subscribed before any item is added, so the main view model's name filter follows
            // every Add, Remove and Clear from the first load onward.
            this.ConfigurationItems.CollectionChanged += ConfigurationItems_CollectionChanged;

            // TryPickT0 succeeds when the OneOf holds the FileInfo; otherwise it yields the error
            // message, which is shown through configurationFileStatus and leaves the file null.
            if (GetWindowsServiceConfigurationFilePathOrErrorMessage(this.serviceControl).TryPickT0(out var windowsJsonFileName, out var windowsJsonFileErrorMessage))
            {
                this.windowsServiceConfigurationFile = windowsJsonFileName;
                this.configurationFileStatus = string.Empty;
            }
            else
            {
                this.windowsServiceConfigurationFile = null;
                this.configurationFileStatus = windowsJsonFileErrorMessage;
            }
        }

        public bool WindowsServiceConfigFileExists
        {
            get
            {
                try
                {
                    // FileInfo.Exists uses state that the FileInfo caches when first read, so this
                    // may not reflect a file created or deleted afterwards; a null file reports
                    // false.
                    return this.windowsServiceConfigurationFile?.Exists ?? false;
                }
                catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or System.Security.SecurityException)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// The names are ordered with the default string comparer, so the filter list order can
        /// differ from the case-insensitive ordinal order used when items are loaded.
        /// </summary>
        private void ConfigurationItems_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            // Whenever ConfigurationItems changes, pass the sorted list of
            // configuration names on to the main view model.

            var availableConfigurationNames =
                ConfigurationItems
                .Select(item => item.ConfigurationName)
                .OrderBy(n => n)
                .ToList();

            this.main.SetConfigurationNamesFilterList(availableConfigurationNames);
        }

        /// <summary>
        /// Returns either the configuration file or a sentence explaining why it cannot be used;
        /// both strings are built around the service name from the status.
        /// </summary>
        private static OneOf<FileInfo, string> GetWindowsServiceConfigurationFilePathOrErrorMessage(IWindowsServiceControl svcCtrl)
        {
            var svcState = svcCtrl.GetCurrentServiceStatus();

            // The "cannot configure" check comes first, so a service that cannot be configured
            // reports that reason even if its file location is known.
            if (!svcState.CanConfigure)
            {
                var reason = svcState.GetCannotConfigureReason();
                return $"The DALREVO Connector Service ({svcState.ServiceName}) cannot be saved because {reason}.";
            }

            if (svcState.ServiceConfigurationFile == null)
            {
                const string reason = "the configuration file's location could not be determined";
                return $"The DALREVO Connector Service ({svcState.ServiceName}) cannot be configured because {reason}.";
            }

            return svcState.ServiceConfigurationFile;
        }

        /// <summary>
        /// Used by Loaded for the service's own file; the busy depth is raised here and again
        /// inside LoadFileAsync, so it is 2 while the file is read and returns to 0 after both
        /// finally blocks.
        /// </summary>
        private async Task LoadConfigurationFileNameAsync()
        {
            this.IncrementBusyDepth("Loading configuration file...");
            this.ConfigurationLoadStatus = "Loading configuration...";
            try
            {
                var fileName = this.ConfigurationFileName;
                // On success the early return still runs the finally block. On failure the status
                // distinguishes a set but missing path from a blank one.
                if (FileInfo2.TryGetExtantFile(fileName, out var fileInfo, out var errMsg))
                {
                    await LoadFileAsync(fileInfo).ConfigureAwait(true);
                    return;
                }

                if (fileName.IsSet())
                {
                    this.ConfigurationLoadStatus = "Error: The specified file does not exist: \"" + this.ConfigurationFileName + "\".";
                }
                else
                {
                    this.ConfigurationLoadStatus = "Error: No configuration file path specified.";
                }
            }
            finally
            {
                this.DecrementBusyDepth();
            }
        }

        public ObservableCollection2<ConfigurationItemViewModel> ConfigurationItems { get; } = new();

        /// <summary>
        /// Each item gets its own EffectiveConfig and its own data session, labelled with the
        /// configuration name, so items do not share connection state.
        /// </summary>
        private ConfigurationItemViewModel AddConfigurationItem(ActualConfig actualConfig)
        {
            var effective = new EffectiveConfig(actualConfig);
            var session = this.dataService.CreateDataSession($"ConfigurationItem \"{actualConfig.ConfigurationName}\"", effective);
            var configurationItem = new ConfigurationItemViewModel(this, this.sqlServerUtility, this.sqlServerTester, session, effective, this.errorLogger)
            {
                ConfigurationName = actualConfig.ConfigurationName
            };
            // Adding raises CollectionChanged, which resends the full sorted name list to the main
            // view model.
            this.ConfigurationItems.Add(configurationItem);
            return configurationItem;
        }

        /// <summary>
        /// The error messages from Validate decide which items are written. Invalid items are left
        /// out of the file but stay in the list.
        /// </summary>
        private async Task SaveImplAsync(FileInfo jsonFile)
        {
            var serviceConfigs = this.ConfigurationItems.Select(i => i.ToServiceActualConfig()).ToList();
            var validServiceConfigs = serviceConfigs.Where(ac => ac.Validate().Count == 0).ToList();

            //------------------------------------------------------------------
            //
            // Exit if there are duplicate configuration names
            // because config names must be unique
            //
            //------------------------------------------------------------------

            string message;
            // The names are compared in upper case, so "Shop" and "SHOP" count as duplicates. Only
            // valid configurations are checked, because invalid ones are not written.
            if (validServiceConfigs
                .GroupBy(ac => ac.ConfigurationName.ToUpperInvariant())
                .Where(grp => grp.Count() > 1)
                .ToList()
                .Count > 0)
            {
                message = "Cannot save configuration: Configuration names must all be unique.";
                await this.dialogService.ShowMessageAsync(this, DIALOG_TITLE, message).ConfigureAwait(true);
                this.ConfigurationFileStatus = message;
                return;
            }

            //------------------------------------------------------------------
            //
            // Create a backup copy of the file if that file already exists
            //
            //------------------------------------------------------------------

            try
            {
                string? backupCopy = null;
                message = string.Empty;
                // The backup is made only when the target already exists. File.Copy with overwrite
                // true replaces any file at the path that PathUtility returns, and the backup path
                // is added to the status text.
                if (jsonFile.Exists)
                {
                    backupCopy = PathUtility.GetUnusedFileName(jsonFile.FullName);
                    File.Copy(jsonFile.FullName, backupCopy, overwrite: true);
                    message = "\r\nBackup copy of previous configuration file saved to \"" + backupCopy + "\".";
                }

                await ServiceConfigUtility.SaveServiceActualConfigsAsync(jsonFile.FullName, validServiceConfigs).ConfigureAwait(true);

                // Example: with five items of which three validate, the status reads "Only 3 valid
                // configurations were saved", followed by a line saying 2 invalid configurations
                // were not saved.
                if (serviceConfigs.Count == validServiceConfigs.Count)
                {
                    this.ConfigurationFileStatus = "All configurations saved." + message;
                }
                else
                {
                    var validCount = validServiceConfigs.Count;
                    var invalidCount = serviceConfigs.Count - validCount;
                    this.ConfigurationFileStatus =
                        $"Warning: Only {validCount} valid configurations were saved.\r\n" +
                        $"{invalidCount} invalid configurations were not saved and will be lost if this program is closed without saving them as valid configurations." +
                        message;
                }
            }
            catch (Exception ex)
            {
                ConfigurationFileStatus = "Error while saving configuration:\r\n" + ex.Message;
                // Busy indication is suspended while the error dialog is open and resumed in
                // finally, even if showing the dialog throws; the exception is not rethrown.
                SuspendBusyIndication();
                try
                {
                    await this.dialogService.ShowMessageAsync(
                        this,
                        "DALREVO Connector Service Configuration",
                        "Error while saving configuration:\r\n" + ex.WriteTo()).ConfigureAwait(true);
                }
                finally
                {
                    this.ResumeBusyIndication();
                }
            }
        }

        private void OnJsonError(string message, Exception? ex)
        {
        }

        /// <summary>
        /// Replaces the whole item list with the file's contents. SaveEnabled stays false if
        /// loading throws, but Loaded later sets it again from whether a service file path exists.
        /// </summary>
        public async Task LoadFileAsync(FileInfo fileName)
        {
            if (fileName == null)
            {
                throw new ArgumentNullException(nameof(fileName));
            }

            this.IncrementBusyDepth("Loading configuration file...");
            try
            {
                // disable save until we're done loading
                SaveEnabled = false;
                ConfigurationFileName = fileName.FullName;

                // Clearing first sends an empty name list to the main view model; each item added
                // afterwards sends an updated list.
                this.ConfigurationItems.Clear();

                var serviceConfigs = await ServiceConfigUtility.LoadServiceActualConfigsAsync(fileName.FullName, OnJsonError).ConfigureAwait(true);
                // Items are created in case-insensitive ordinal name order, so "alpha" comes
                // before "Beta".
                foreach (var cfg in serviceConfigs.OrderBy(cfg => cfg.ConfigurationName, StringComparer.OrdinalIgnoreCase))
                {
                    var actualConfig = cfg.ToActualConfig();
                    AddConfigurationItem(actualConfig);
                }

                // The count is taken from the loaded configurations, so a file with 0 to 3 entries
                // shows every item expanded, while 4 or more leaves them all collapsed.
                if (serviceConfigs.Count <= 3) // expand all configurations if there are three or less
                {
                    foreach (var item in this.ConfigurationItems)
                    {
                        item.IsExpanded = true;
                    }
                }

                this.ConfigurationLoadStatus = "Loaded configuration file OK.";

                // re-enable save now we're done loading
                SaveEnabled = true;
            }
            catch (Exception ex)
            {
                // Unlike SaveImplAsync, the resume call is not in a finally, so it runs only if
                // the dialog call returns normally.
                this.SuspendBusyIndication();
                await this.dialogService.ShowMessageAsync(
                    this,
                    "DALREVO Connector Service Configuration",
                    "Error while loading configuration:\r\n" + ex.WriteTo()).ConfigureAwait(true);
                this.ResumeBusyIndication();
            }
            finally
            {
                this.DecrementBusyDepth();
            }
        }

        #region View-bound interface

        /// <summary>
        /// Only the public constructor calls this. The four commands are created here with no
        /// can-execute condition, so the view can always invoke them.
        /// </summary>
        private ConfigurationAreaViewModel(Private privateCtor)
        {
            this.LoadedCommand = new RelayCommand(Loaded);
            this.ClosingCommand = new RelayCommand(Closing);
            this.AddNewEmptyConfigurationItemCommand = new RelayCommand(AddNewEmptyConfigurationItem);
            this.SaveCommand = new RelayCommand(Save);
        }

        private bool configurationAreaEnabled;
        public bool ConfigurationAreaEnabled
        {
            get => this.configurationAreaEnabled;
            set => this.Set(nameof(ConfigurationAreaEnabled), ref this.configurationAreaEnabled, value);
        }

        private string? configurationFileName;
        public string? ConfigurationFileName
        {
            get => this.configurationFileName;
            set => this.Set(nameof(ConfigurationFileName), ref this.configurationFileName, value);
        }

        private string? serviceName;
        public string? ServiceName
        {
            get => this.serviceName;
            set => this.Set(nameof(ServiceName), ref this.serviceName, value);
        }

        private string? configurationLoadStatus;
        public string? ConfigurationLoadStatus
        {
            get => this.configurationLoadStatus;
            set => this.Set(nameof(ConfigurationLoadStatus), ref this.configurationLoadStatus, value);
        }

        private string? configurationFileStatus;
        public string? ConfigurationFileStatus
        {
            get => this.configurationFileStatus;
            set => this.Set(nameof(ConfigurationFileStatus), ref this.configurationFileStatus, value);
        }

        private string? saveStatus;
        public string? SaveStatus
        {
            get => this.saveStatus;
            set => this.Set(nameof(SaveStatus), ref this.saveStatus, value);
        }

        private bool saveEnabled;
        public bool SaveEnabled
        {
            get => this.saveEnabled;
            set => this.Set(nameof(SaveEnabled), ref this.saveEnabled, value);
        }

        public RelayCommand LoadedCommand { get; }

        private async void Loaded()
        {
            // Only the first Loaded call does any work, because isLoaded is set at the end of this
            // method.
            if (this.isLoaded)
                return;

            try
            {
                // When a path was resolved but the file is missing, a blank item is offered so the
                // user can build and save a new file at that path.
                if (this.windowsServiceConfigurationFile != null)
                {
                    this.ConfigurationFileName = this.windowsServiceConfigurationFile.FullName;
                    if (this.windowsServiceConfigurationFile.Exists)
                    {
                        this.ConfigurationLoadStatus = "Loading configuration...";
                        await this.LoadConfigurationFileNameAsync().ConfigureAwait(true);
                    }
                    else
                    {
                        this.AddNewEmptyConfigurationItem();
                    }
                }
                else
                {
                    this.AddNewEmptyConfigurationItem();
                }
            }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or System.Security.SecurityException)
            {
                var msg = "Unable to read configuration file: " + ex.Message;
                this.errorLogger.SaveException(false, msg, ex, "ConfigurationAreaViewModel.Loaded");
            }

            // Runs after any load attempt and overrides what LoadFileAsync left, so saving is
            // enabled exactly when a service configuration file path was resolved.
            SaveEnabled = this.windowsServiceConfigurationFile != null;

            this.isLoaded = true;
            this.ConfigurationAreaEnabled = true;
        }

        public RelayCommand ClosingCommand { get; }

        private void Closing()
        {
        }

        public RelayCommand AddNewEmptyConfigurationItemCommand { get; }

        /// <summary>
        /// The new item is expanded so it is visible for editing; the name prefix plus the seed
        /// keeps blank names distinct within this session.
        /// </summary>
        private void AddNewEmptyConfigurationItem()
        {
            var cfgNameSeed = Interlocked.Increment(ref this.configurationNameSeed);

            var actualCfg = new ActualConfig(forNewConfiguration: false, "New configuration " + cfgNameSeed);
            var item = AddConfigurationItem(actualCfg);
            item.IsExpanded = true; // expand the new item
        }

        public RelayCommand SaveCommand { get; }

        /// <summary>
        /// The file name is checked before SaveEnabled, so an invalid path is reported even while
        /// saving is disabled; both early returns still lower the busy depth in finally.
        /// </summary>
        private async void Save()
        {
            this.IncrementBusyDepth("Saving configuration...");
            this.ConfigurationFileStatus = "Saving configuration...";
            try
            {
                var fileName = this.ConfigurationFileName;
                if (!FileInfo3.TryCreate(fileName, out var jsonFile))
                {
                    this.ConfigurationFileStatus = "Invalid file name or file path: \"" + this.ConfigurationFileName + "\".";
                    return;
                }
                if (!this.SaveEnabled)
                {
                    this.ConfigurationFileStatus = "Could not save configuration: Saving configuration is disabled.";
                    return;
                }

                await SaveImplAsync(jsonFile).ConfigureAwait(true);
            }
            finally
            {
                this.DecrementBusyDepth();
            }
        }

        #endregion View-bound interface
    }
}
