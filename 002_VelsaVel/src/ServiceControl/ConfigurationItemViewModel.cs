/*
 * Represents one named configuration in the configuration area and connects its settings to a
 * DatabaseSettingsViewModel built over the same EffectiveConfig and data session. Property changes
 * from the database settings are forwarded as this item's own notifications. Every property change
 * on the item runs validation again, which keeps IsValid and ValidationMessage current. Applying
 * database settings writes the edited connection string and target system into Config.Actual,
 * points the session at them and reloads the database area. The item removes itself from the
 * parent's collection, which in turn updates the parent's name list.
 */
using System;
using VelsaVel.Config;
using VelsaVel.Data;
using VelsaVel.Data.SqlServer;
using VelsaVel.Services;
using VelsaVel.Services.ErrorLogging;
using VelsaVel.Views;
using CommunityToolkit.Mvvm.Input;

namespace VelsaVel.ServiceControl
{
    public sealed class ConfigurationItemViewModel : BaseSettingsViewModel, IFlatSettingsViewModel
    {
        #region Private fields

        private readonly ConfigurationAreaViewModel parent;
        private readonly IErrorLoggerService errorLogger;
        private bool isLoaded;

        #endregion Private fields

        #region Constructor

        public ConfigurationItemViewModel(
            ConfigurationAreaViewModel parent,
            ISqlServerUtilityService sqlServerUtility,
            ISqlServerTester sqlServerTester,
            DataSession session,
            EffectiveConfig effectiveConfig,
            IErrorLoggerService errorLogger)
            : base(effectiveConfig, session)
        {
            this.parent = parent ?? throw new ArgumentNullException(nameof(parent));
            this.errorLogger = errorLogger ?? throw new ArgumentNullException(nameof(errorLogger));

            // This item is passed twice, once for each of the two roles the database settings view
            // model expects from its owner.
            this.DatabaseSettingsViewModel = new DatabaseSettingsViewModel(
                this, this, effectiveConfig, sqlServerUtility, sqlServerTester, Session);

            this.DatabaseSettingsViewModel.PropertyChanged += DatabaseSettingsViewModel_PropertyChanged;

            this.LoadedCommand = new RelayCommand(Loaded);

            // Apply is enabled only when the item is not busy and has changes. OnIsChangedChanged
            // asks the view to check this again whenever IsChanged flips.
            this.ApplyDatabaseSettingsCommand = new RelayCommand(
                ApplyDatabaseSettings,
                () => this.IsNotBusy && this.IsChanged);

            this.RemoveThisItemCommand = new RelayCommand(RemoveThisItem);

            // Validation runs on every property change of this item, including the IsChanged
            // notifications forwarded from the database settings.
            this.PropertyChanged += This_PropertyChanged;
        }

        #endregion Constructor

        #region IFlatSettingsViewModel implementation

        ISettingsViewModelForDatabaseSettings IFlatSettingsViewModel.DatabaseSettings => this;

        /// <summary>
        /// Only SelectedTargetSystem and IsChanged are forwarded; other database-settings
        /// properties do not notify listeners of this item.
        /// </summary>
        private void DatabaseSettingsViewModel_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(DatabaseSettingsViewModel.SelectedTargetSystem):
                    // forward this event from database settings
                    this.RaisePropertyChanged(nameof(IFlatSettingsViewModel.SelectedTargetSystem));
                    break;

                case nameof(Views.DatabaseSettingsViewModel.IsChanged):
                    // forward this event from database settings
                    this.RaisePropertyChanged(nameof(this.IsChanged));
                    break;
            }
        }

        private void This_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            ValidateConfigurationItemProperties();
        }

        #region Database settings view-bound interface

        public DatabaseSettingsViewModel DatabaseSettingsViewModel { get; }

        IErrorLoggerService IFlatSettingsViewModel.ErrorLogger => errorLogger;

        public BusyViewModel AsBusyViewModel => this;

        SettingsTargetSystem? IFlatSettingsViewModel.SelectedTargetSystem
        {
            get => DatabaseSettingsViewModel.SelectedTargetSystem;
            set => DatabaseSettingsViewModel.SelectedTargetSystem = value;
        }

        void IFlatSettingsViewModel.SetSelectedTargetSystemByUserFromAutoconfigureList(DataSourceDefaultConfig config)
        {
            // Apply source settings
            DatabaseSettingsViewModel.SetSelectedTargetSystemByUserFromAutoconfigureList(config);
        }

        public void ApplyDataSourceDefaultConfiguration(
            DataSourceDefaultConfig source,
            bool overrideCurrentUIConnectionStringWithDefaultConfigCS)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));

            // Get current connection string
            var currentUIConnectionString = DatabaseSettingsViewModel.DatabaseSettings.ReadOnlyConnectionString;

            // Set Connection String (if defined)
            if (source.ConnectionString != null)
            {
                // The default's connection string replaces the current one when the caller asks
                // for it, when the current one is blank or whitespace, or when the settings are
                // still in the Default state. Example: with the flag false and a current string of
                // "", the default's string is applied.
                var shouldOverrideCurrentUIConnectionString = string.IsNullOrWhiteSpace(currentUIConnectionString) || DatabaseSettingsViewModel.DatabaseSettings.DatabaseSettingsState == DbSettingsState.Default;
                var overrideCurrentUIConnectionStringWithDefaultConfigCS2 = overrideCurrentUIConnectionStringWithDefaultConfigCS || shouldOverrideCurrentUIConnectionString;
                if (overrideCurrentUIConnectionStringWithDefaultConfigCS2)
                {
                    DatabaseSettingsViewModel.DatabaseSettings.PopulateFromConnectionString(source.TargetSystem, source.ConnectionString);
                }
                else
                {
                    // There is an active "current" connection string and we are not overriding it,
                    // so re-apply it to the relevant input fields because they are now out-of-sync.
                    DatabaseSettingsViewModel.DatabaseSettings.PopulateFromConnectionString(source.TargetSystem, currentUIConnectionString);
                }
            }
            else
            {
                // The default configuration has no connection string,
                // so re-apply the "current" connection string to the relevant input fields
                // because they are now out-of-sync.
                DatabaseSettingsViewModel.DatabaseSettings.PopulateFromConnectionString(source.TargetSystem, currentUIConnectionString);
            }
        }

        protected override void OnIsChangedChanged()
        {
            this.ApplyDatabaseSettingsCommand.NotifyCanExecuteChanged();
        }

        #endregion Database settings view-bound interface

        #endregion IFlatSettingsViewModel implementation

        #region Get/set requested by the UI

        protected override void QuickListTest()
        {
        }

        public bool AutoRefreshEnabled
        {
            // Reads go through the effective config while writes go to Config.Actual, so the value
            // shown can come from the effective config rather than only from a value the user set.
            get => Config.AutoRefreshEnabled;
            set
            {
                // The new value is stored and announced only when SetIsChanged returns true for
                // the "value differs" test.
                if (SetIsChanged(Config.Actual.AutoRefreshEnabled != value))
                {
                    Config.Actual.AutoRefreshEnabled = value;
                    this.RaisePropertyChanged(nameof(AutoRefreshEnabled));
                }
            }
        }

        public int AutoRefreshInterval
        {
            get => Config.AutoRefreshInterval;
            set
            {
                // Values outside AutoRefreshUtility's MinValue to MaxValue range are ignored
                // without any notification, leaving the stored interval unchanged.
                if (value < AutoRefreshUtility.MinValue || value > AutoRefreshUtility.MaxValue)
                    return;

                if (SetIsChanged(Config.Actual.AutoRefreshInterval != value))
                {
                    Config.Actual.AutoRefreshInterval = value;
                    this.RaisePropertyChanged(nameof(AutoRefreshInterval));
                }
            }
        }

        #endregion Get/set requested by the UI

        #region Configuration item getter/setters

        /// <summary>
        /// ConfigurationName is assumed to be set; the parent assigns it when it creates each item.
        /// The parent's save and duplicate checks both work from this conversion.
        /// </summary>
        public ServiceActualConfig ToServiceActualConfig()
        {
            return ServiceActualConfig.FromActualConfig(ConfigurationName!, Config.Actual);
        }

        #endregion Configuration item getter/setters

        #region Configuration item implementation

        public event EventHandler? DataSourceChanged;

        private void ValidateConfigurationItemProperties()
        {
            var validationResult = this.ToServiceActualConfig().Validate();

            // An empty validation list means the item is valid; the messages are otherwise shown
            // one per line, separated by CRLF.
            this.IsValid = validationResult.Count == 0;
            this.ValidationMessage = string.Join("\r\n", validationResult);
        }

        #region View-bound interface

        private string? configurationName;
        public string? ConfigurationName
        {
            get => this.configurationName;
            set => this.Set(nameof(ConfigurationName), ref this.configurationName, value);
        }

        private bool isExpanded;
        public bool IsExpanded
        {
            get => this.isExpanded;
            set => this.Set(nameof(IsExpanded), ref this.isExpanded, value);
        }

        private bool isValid;
        public bool IsValid
        {
            get => this.isValid;
            set => this.Set(nameof(IsValid), ref this.isValid, value);
        }

        private string? validationMessage;
        public string? ValidationMessage
        {
            get => this.validationMessage;
            set => this.Set(nameof(ValidationMessage), ref this.validationMessage, value);
        }

        public RelayCommand LoadedCommand { get; }

        /// <summary>
        /// Runs once per item. Reloading the database area must leave IsChanged false, so a load
        /// that marks the item changed throws InvalidOperationException.
        /// </summary>
        private async void Loaded()
        {
            if (this.isLoaded)
                return;

            this.isLoaded = true;

            SetStatus(SettingsViewModelStatus.ConnectionString);

            await this.DatabaseSettingsViewModel.ReloadDatabaseAreaAsync().ConfigureAwait(true);

            // we definitely should not have gotten any changes since we should have populated the entire view model
            if (this.IsChanged)
                throw new InvalidOperationException("IsChanged must be false at this point.");
        }

        public RelayCommand ClosingCommand { get; }

        public RelayCommand RemoveThisItemCommand { get; }

        private void RemoveThisItem()
        {
            // Removal raises the parent's CollectionChanged, which sends the reduced name list to
            // the main view model.
            this.parent.ConfigurationItems.Remove(this);
        }

        public RelayCommand ApplyDatabaseSettingsCommand { get; }

        private async void ApplyDatabaseSettings()
        {
            // Connection strings are compared ordinally, so a difference in case alone counts as a
            // change.
            var hasConnChanges = !string.Equals(this.Config.ConnectionString, this.DatabaseSettingsViewModel.DatabaseSettings.ReadOnlyConnectionString, System.StringComparison.Ordinal)
                || !(this.Config.TargetSystem == this.DatabaseSettingsViewModel.SelectedTargetSystem.TargetSystem);
            var hasShopChanges = true;

            if (hasConnChanges || hasShopChanges)
            {
                this.Config.Actual.ConnectionString = this.DatabaseSettingsViewModel.DatabaseSettings.ReadOnlyConnectionString;
                this.Config.Actual.TargetSystem = this.DatabaseSettingsViewModel.SelectedTargetSystem.TargetSystem;

                // Requires a selected target system with a value and a connection string; the
                // session is switched to them together with the stored ShopId before the area
                // reloads.
                this.Session.UseDataSource(this.Config.Actual.TargetSystem.Value, this.Config.Actual.ConnectionString!, this.Config.Actual.ShopId);

                this.RaisePropertyChanged(nameof(ShopsSupported));
                this.RaisePropertyChanged(nameof(DatabaseSettingsViewModel));

                await this.DatabaseSettingsViewModel.ReloadDatabaseAreaAsync();

                // DataSourceChanged is raised only after the database area has finished reloading
                // against the new data source.
                this.DataSourceChanged?.Invoke(this, EventArgs.Empty);
            }
        }


        #endregion View-bound interface

        #endregion Configuration item implementation
    }
}
