/*
 * Presents one named service configuration entry from the list held by a
 * ConfigurationAreaViewModel, and lets the user edit its database connection and auto-refresh
 * settings. Database editing is delegated to a nested DatabaseSettingsViewModel, whose changes are
 * relayed as this item's own property notifications. Auto-refresh edits are written straight into
 * Config.Actual. Every property change re-runs validation against a ServiceActualConfig built from
 * the current name and values. Loaded must run once to pull in the initial database data.
 * ApplyDatabaseSettings copies the edited connection into the config, switches the Session to it,
 * reloads, and finally raises DataSourceChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using CommunityToolkit.Mvvm.Input;
using VelsaVel.Config;
using VelsaVel.Data;
using VelsaVel.Data.SqlServer;
using VelsaVel.Services;
using VelsaVel.Services.ErrorLogging;
using VelsaVel.Views;
using Sfcd.Utility;

namespace VelsaVel.ServiceControl.Views
{
    /// <summary>
    /// Most IFlatSettingsViewModel members are explicit implementations that forward to
    /// DatabaseSettingsViewModel, so callers through that interface and callers of this class both
    /// reach the same nested state.
    /// </summary>
    public sealed class ConfigurationItemViewModel : BaseSettingsViewModel, IFlatSettingsViewModel, ISettingsViewModelForDatabaseSettings
    {
        private readonly ConfigurationAreaViewModel parent;
        private readonly IErrorLoggerService errorLogger;
        /// <summary>
        /// Set by the first Loaded call, so repeated Loaded invocations (e.g. a control being
        /// re-shown) do not reload the data again.
        /// </summary>
        private bool isLoaded = false;
        private string configurationName;

        public ConfigurationItemViewModel(ConfigurationAreaViewModel parent,
                                          Data.SqlServer.ISqlServerUtilityService sqlServerUtility,
                                          ISqlServerTester sqlServerTester,
                                          DataSession session,
                                          EffectiveConfig effectiveConfig,
                                          IErrorLoggerService errorLogger)
            : base(effectiveConfig, session)
        {
            this.parent = parent ?? throw new ArgumentNullException(nameof(parent));
            this.errorLogger = errorLogger ?? throw new ArgumentNullException(nameof(errorLogger));

            // The nested view model receives this item twice in its constructor and uses this
            // item's Session, the same session that ApplyDatabaseSettings later switches to a new
            // data source.
            this.DatabaseSettingsViewModel = new DatabaseSettingsViewModel(this, this, effectiveConfig, sqlServerUtility, sqlServerTester, this.Session);
            // Needed so that target-system and IsChanged changes made inside the nested model
            // become visible as changes of this item.
            this.DatabaseSettingsViewModel.PropertyChanged += DatabaseSettingsViewModel_PropertyChanged;

            this.LoadedCommand = new RelayCommand(Loaded);
            // Apply can run only while not busy and with pending changes; OnIsChangedChanged asks
            // the command to re-query this predicate.
            this.ApplyDatabaseSettingsCommand = new RelayCommand(ApplyDatabaseSettings, () => this.IsNotBusy && this.IsChanged);
            this.RemoveThisItemCommand = new RelayCommand(RemoveThisItem);

            // Validation reruns on every property change of this object, including the IsValid and
            // ValidationMessage changes that validation itself raises.
            this.PropertyChanged += This_PropertyChanged;
        }

        // It is necessary to expose ConfigurationItemViewModel as IFlatSettingsViewModel.
        // Without this cast, the DatabaseSettingsViewModel methods need to be copied and adapted to ConfigurationItemViewModel.
        ISettingsViewModelForDatabaseSettings IFlatSettingsViewModel.DatabaseSettings => this;

        private void DatabaseSettingsViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only two property names are relayed, each under this object's name; every other
            // change of the nested model is ignored here.
            switch (e.PropertyName)
            {
                case nameof(DatabaseSettingsViewModel.SelectedTargetSystem):
                    RaisePropertyChanged(nameof(IFlatSettingsViewModel.SelectedTargetSystem));
                    break;

                case nameof(DatabaseSettingsViewModel.IsChanged):
                    RaisePropertyChanged(nameof(this.IsChanged));
                    break;
            }
        }

        private void This_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ValidateConfigurationItemProperties();
        }

        public DatabaseSettingsViewModel DatabaseSettingsViewModel { get; }
        IErrorLoggerService IFlatSettingsViewModel.ErrorLogger => this.errorLogger;
        public BusyViewModel AsBusyViewModel => this;

        /// <summary>
        /// Reads and writes go straight to the nested model, so this property keeps no value of its
        /// own.
        /// </summary>
        SettingsTargetSystem IFlatSettingsViewModel.SelectedTargetSystem
        {
            get => DatabaseSettingsViewModel.SelectedTargetSystem;
            set => DatabaseSettingsViewModel.SelectedTargetSystem = value;
        }

        void IFlatSettingsViewModel.SetSelectedTargetSystemByUserFromAutoconfigureList(DataSourceDefaultConfig config) =>
            DatabaseSettingsViewModel.SetSelectedTargetSystemByUserFromAutoconfigureList(config);

        /// <summary>
        /// Adopts the source's target system in every case, but takes the source's connection
        /// string only when told to override, or when the UI string is blank or still not
        /// configured; otherwise it re-populates from the string currently in the UI. Throws if
        /// source is null.
        /// </summary>
        public void ApplyDataSourceDefaultConfiguration(DataSourceDefaultConfig source, bool overrideCurrentUIConnectionStringWithDefaultConfigCS)
        {
            if (source is null)
                throw new ArgumentNullException(nameof(source));

            string currentConnectionStringFromUI = DatabaseSettingsViewModel.DatabaseSettings.ReadOnlyConnectionString;

            if (source.ConnectionString is not null)
            {
                bool isUIConnectionStringEmpty = string.IsNullOrWhiteSpace(currentConnectionStringFromUI);
                bool isUIConnectionStringNotConfigured = DatabaseSettingsViewModel.DatabaseSettings.DatabaseSettingsState == DbSettingsState.NotConfigured;
                // Example: source has a connection string, override is false, and the UI holds a
                // non-empty, configured string, so the else branch keeps the UI string under the
                // source's target system.
                if (overrideCurrentUIConnectionStringWithDefaultConfigCS || isUIConnectionStringEmpty || isUIConnectionStringNotConfigured)
                {
                    DatabaseSettingsViewModel.DatabaseSettings.PopulateFromConnectionString(source.TargetSystem, source.ConnectionString);
                }
                else
                {
                    DatabaseSettingsViewModel.DatabaseSettings.PopulateFromConnectionString(source.TargetSystem, currentConnectionStringFromUI);
                }
            }
            else
            {
                // Keep the UI's connection string
                DatabaseSettingsViewModel.DatabaseSettings.PopulateFromConnectionString(source.TargetSystem, currentConnectionStringFromUI);
            }
        }

        /// <summary>
        /// Called when IsChanged flips, so the Apply button's enabled state follows the predicate
        /// given in the constructor.
        /// </summary>
        protected override void OnIsChangedChanged()
        {
            this.ApplyDatabaseSettingsCommand.NotifyCanExecuteChanged();
        }

        protected override void QuickListTest()
        {
        }

        public bool AutoRefreshEnabled
        {
            get => this.Config.AutoRefreshEnabled;
            set
            {
                // SetIsChanged receives whether the new value differs from the stored one, and its
                // result decides whether the write and the notification happen; assigning the
                // current value changes nothing.
                if (this.SetIsChanged(this.Config.Actual.AutoRefreshEnabled != value))
                {
                    this.Config.Actual.AutoRefreshEnabled = value;
                    RaisePropertyChanged();
                }
            }
        }

        public int AutoRefreshInterval
        {
            get => this.Config.AutoRefreshInterval;
            set
            {
                // Values outside AutoRefreshUtility's inclusive MinValue..MaxValue range are
                // dropped silently: no exception, no write, no notification.
                if ((value < AutoRefreshUtility.MinValue) || (value > AutoRefreshUtility.MaxValue))
                    return;

                if (this.SetIsChanged(this.Config.Actual.AutoRefreshInterval != value))
                {
                    this.Config.Actual.AutoRefreshInterval = value;
                    RaisePropertyChanged();
                }
            }
        }

        /// <summary>
        /// Pairs the current ConfigurationName with the live Actual settings; validation and
        /// callers outside this class work from this snapshot.
        /// </summary>
        public ServiceActualConfig ToServiceActualConfig()
            => ServiceActualConfig.FromActualConfig(this.ConfigurationName, this.Config.Actual);

        private void ValidateConfigurationItemProperties()
        {
            // An empty error list makes the item valid.
            IReadOnlyList<string> validationErrors = this.ToServiceActualConfig().Validate();
            this.IsValid = validationErrors.Count == 0;
            // Errors are joined one per line with CRLF; with no errors the message is an empty
            // string.
            this.ValidationMessage = string.Join("\r\n", validationErrors);
        }

        /// <summary>
        /// Raised at the end of ApplyDatabaseSettings, after the session has switched and the
        /// database area has reloaded.
        /// </summary>
        public event EventHandler DataSourceChanged;

        public string ConfigurationName { get => this.configurationName; set => this.Set(nameof(this.ConfigurationName), ref this.configurationName, value); }

        private bool isExpanded = false;
        public bool IsExpanded { get => this.isExpanded; set => this.Set(nameof(this.IsExpanded), ref this.isExpanded, value); }

        private bool isValid = false;
        public bool IsValid { get => this.isValid; set => this.Set(nameof(this.IsValid), ref this.isValid, value); }

        private string validationMessage = default!;
        public string? ValidationMessage { get => this.validationMessage; set => this.Set(nameof(this.ValidationMessage), ref this.validationMessage, value); }

        public RelayCommand LoadedCommand { get; }
        /// <summary>
        /// Runs once per instance: it sets the Loading status, then awaits the nested reload on the
        /// captured context.
        /// </summary>
        private async void Loaded()
        {
            if (this.isLoaded)
                return;

            this.isLoaded = true;
            SetStatus(SettingsViewModelStatus.Loading);

            // Pull initial data in for the page:
            await this.DatabaseSettingsViewModel.ReloadDatabaseAreaAsync().ContinueOnCapturedContext();

            // Loading initial data must not count as a user edit; if the reload left IsChanged
            // set, this throws from the async void handler.
            if (this.IsChanged)
                throw new InvalidOperationException($"{nameof(this.IsChanged)} must be false at this point.");
        }

        public RelayCommand ClosingCommand { get; }

        public RelayCommand RemoveThisItemCommand { get; }
        private void RemoveThisItem()
        {
            // Removing the item from the parent's collection is all that deleting this entry takes
            // here.
            this.parent.ConfigurationItems.Remove(this);
        }

        public RelayCommand ApplyDatabaseSettingsCommand { get; }
        private async void ApplyDatabaseSettings()
        {
            // Compares connection strings ordinally and target systems by value, so a difference
            // only in letter case still counts as a mismatch.
            bool isConfigurationNotMatchesUI = !string.Equals(this.Config.ConnectionString, this.DatabaseSettingsViewModel.DatabaseSettings.ReadOnlyConnectionString, StringComparison.Ordinal)
                                               || (this.Config.TargetSystem != this.DatabaseSettingsViewModel.SelectedTargetSystem.TargetSystem);
            // With this flag set to true, the block below runs on every Apply, even when the UI
            // already matches the stored configuration.
            bool isDataPotentiallyOutdated = true;
            if (isConfigurationNotMatchesUI || isDataPotentiallyOutdated)
            {
                this.Config.Actual.ConnectionString = this.DatabaseSettingsViewModel.DatabaseSettings.ReadOnlyConnectionString;
                this.Config.Actual.TargetSystem = this.DatabaseSettingsViewModel.SelectedTargetSystem.TargetSystem;
                // A null TargetSystem is passed as its type's default value; the item's ShopId
                // goes along unchanged.
                Session.UseDataSource(this.Config.Actual.TargetSystem.GetValueOrDefault(), this.Config.Actual.ConnectionString, this.Config.Actual.ShopId);
                // ShopsSupported can change with the new data source, so its bindings are asked to
                // re-read it.
                RaisePropertyChanged(nameof(this.ShopsSupported));

                RaisePropertyChanged(nameof(this.DatabaseSettingsViewModel));
                await this.DatabaseSettingsViewModel.ReloadDatabaseAreaAsync().ContinueOnCapturedContext();

                // Listeners are notified only after the reload has been awaited, so they see the
                // new data source's data.
                DataSourceChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
