/*
 * Backs a settings flyout by reading values from the effective config, writing edits into its
 * Actual layer, and applying each edit to the live repair-orders grid, theme or refresh timer
 * right away. Each setter reports whether the value differs through SetIsChanged, and the
 * resulting dirty flag gates the Save and Revert commands. Database fields are handled by a child
 * DatabaseSettingsViewModel, whose SelectedTargetSystem and IsChanged changes are re-raised here.
 * Saving writes the config and, when the connection string or target system moved, points the
 * flyout session and the main session at the new source. Import, export, revert and default-config
 * application all work on the same Actual config object.
 */
namespace VelsaVel.Views {
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using CommunityToolkit.Mvvm.Input;
    using ControlzEx.Theming;
    using global::VelsaVel.Config;
    using global::VelsaVel.Data.SqlServer;
    using global::VelsaVel.Model;
    using global::VelsaVel.Services;
    using global::VelsaVel.Services.ErrorLogging;
    using MahApps.Metro.Controls.Dialogs;
    using Sfcd.Utility;
    using static global::VelsaVel.Config.AutoRefreshUtility;
    public sealed class SettingsFlyoutViewModel : BaseSettingsViewModel, Views.IFlatSettingsViewModel {
        /// <summary>
        /// Gives access to the repair-orders grid columns and rows that the setters update, the
        /// main data session, the auto-refresh timer id and the update check.
        /// </summary>
        private readonly MainViewModel mainViewModel;
        private readonly IDialogCoordinator metroDialogService;
        private readonly IFileDialogService fileDialogService;
        private readonly ITimerService timerService;
        private readonly IErrorDisplayService errorDisplay;
        private readonly IErrorLoggerService errorLogger;

        /// <summary>
        /// Set the first time FlyoutIsOpen becomes true, so the database area is reloaded on the
        /// first open only and not on later opens.
        /// </summary>
        private bool hasBeenOpenedYet;
        private bool flyoutIsOpen;

        #region config properties
        #region RO grid columns
        /// <summary>
        /// The primary key, invoice, estimate and status columns go through SetVisibleIfApplicable,
        /// while the date columns further down set IsVisible directly; either way the grid changes
        /// before anything is saved.
        /// </summary>
        public bool ShowPrimaryKeyColumn {
            get => this.Config.ShowPrimaryKeyColumn;
            set {
                // The getter reads through Config but the comparison and the write use
                // Config.Actual, so SetIsChanged only sees a change when the Actual value really
                // differs; setting the same value again raises nothing.
                if (this.SetIsChanged(this.Config.Actual.ShowPrimaryKeyColumn != value)) {
                    this.Config.Actual.ShowPrimaryKeyColumn = value;
                    this.mainViewModel.RepairOrdersViewModel.PrimaryKeyColumn.SetVisibleIfApplicable(value);
                    this.RaisePropertyChanged(nameof(this.ShowPrimaryKeyColumn));
                }
            }
        }

        public bool ShowInvoiceColumn {
            get => this.Config.ShowInvoiceColumn;
            set {
                if (this.SetIsChanged(this.Config.Actual.ShowInvoiceColumn != value)) {
                    this.Config.Actual.ShowInvoiceColumn = value;
                    this.mainViewModel.RepairOrdersViewModel.InvoiceNumberColumn.SetVisibleIfApplicable(value);
                    this.RaisePropertyChanged(nameof(this.ShowInvoiceColumn));
                }
            }
        }

        public bool ShowEstimateColumn {
            get => this.Config.ShowEstimateColumn;
            set {
                if (this.SetIsChanged(this.Config.Actual.ShowEstimateColumn != value)) {
                    this.Config.Actual.ShowEstimateColumn = value;
                    this.mainViewModel.RepairOrdersViewModel.EstimateNumberColumn.SetVisibleIfApplicable(value);
                    this.RaisePropertyChanged(nameof(this.ShowEstimateColumn));
                }
            }
        }

        public bool ShowStatusColumn {
            get => this.Config.ShowStatusColumn;
            set {
                if (this.SetIsChanged(this.Config.Actual.ShowStatusColumn != value)) {
                    this.Config.Actual.ShowStatusColumn = value;
                    this.mainViewModel.RepairOrdersViewModel.StatusColumn.SetVisibleIfApplicable(value);
                    this.RaisePropertyChanged(nameof(this.ShowStatusColumn));
                }
            }
        }

        public bool ShowDateCreatedColumn {
            get => this.Config.ShowDateCreatedColumn;
            set {
                if (this.SetIsChanged(this.Config.Actual.ShowDateCreatedColumn != value)) {
                    this.Config.Actual.ShowDateCreatedColumn = value;
                    this.mainViewModel.RepairOrdersViewModel.DateCreatedColumn.IsVisible = value;
                    this.RaisePropertyChanged(nameof(this.ShowDateCreatedColumn));
                }
            }
        }

        public bool ShowDateDueColumn {
            get => this.Config.ShowDateDueColumn;
            set {
                if (this.SetIsChanged(this.Config.Actual.ShowDateDueColumn != value)) {
                    this.Config.Actual.ShowDateDueColumn = value;
                    this.mainViewModel.RepairOrdersViewModel.DateDueColumn.IsVisible = value;
                    this.RaisePropertyChanged(nameof(this.ShowDateDueColumn));
                }
            }
        }

        public bool ShowDateAppointmentColumn {
            get => this.Config.ShowDateAppointmentColumn;
            set {
                if (this.SetIsChanged(this.Config.Actual.ShowDateAppointmentColumn != value)) {
                    this.Config.Actual.ShowDateAppointmentColumn = value;
                    this.mainViewModel.RepairOrdersViewModel.DateAppointmentColumn.IsVisible = value;
                    this.RaisePropertyChanged(nameof(this.ShowDateAppointmentColumn));
                }
            }
        }

        public bool ShowDateArrivedColumn {
            get => this.Config.ShowDateArrivedColumn;
            set {
                if (this.SetIsChanged(this.Config.Actual.ShowDateArrivedColumn != value)) {
                    this.Config.Actual.ShowDateArrivedColumn = value;
                    this.mainViewModel.RepairOrdersViewModel.DateArrivedColumn.IsVisible = value;
                    this.RaisePropertyChanged(nameof(this.ShowDateArrivedColumn));
                }
            }
        }

        public bool ShowDateFinishedColumn {
            get => this.Config.ShowDateFinishedColumn;
            set {
                if (this.SetIsChanged(this.Config.Actual.ShowDateFinishedColumn != value)) {
                    this.Config.Actual.ShowDateFinishedColumn = value;
                    this.mainViewModel.RepairOrdersViewModel.DateFinishedColumn.IsVisible = value;
                    this.RaisePropertyChanged(nameof(this.ShowDateFinishedColumn));
                }
            }
        }

        public bool ShowDatePaidColumn {
            get => this.Config.ShowDatePaidColumn;
            set {
                if (this.SetIsChanged(this.Config.Actual.ShowDatePaidColumn != value)) {
                    this.Config.Actual.ShowDatePaidColumn = value;
                    this.mainViewModel.RepairOrdersViewModel.DatePaidColumn.IsVisible = value;
                    this.RaisePropertyChanged(nameof(this.ShowDatePaidColumn));
                }
            }
        }

        public bool ShowDatePromisedColumn {
            get => this.Config.ShowDatePromisedColumn;
            set {
                if (this.SetIsChanged(this.Config.Actual.ShowDatePromisedColumn != value)) {
                    this.Config.Actual.ShowDatePromisedColumn = value;
                    this.mainViewModel.RepairOrdersViewModel.DatePromisedColumn.IsVisible = value;
                    this.RaisePropertyChanged(nameof(this.ShowDatePromisedColumn));
                }
            }
        }
        #endregion
        #region format settings
        /// <summary>
        /// Changing the name order only changes how rows are displayed, so the setter asks the
        /// repair-orders view model to refresh its item view models instead of touching a column.
        /// </summary>
        public bool LastNameFirst {
            get => this.Config.LastNameFirst;
            set {
                if (this.SetIsChanged(this.Config.Actual.LastNameFirst != value)) {
                    this.Config.Actual.LastNameFirst = value;
                    this.mainViewModel.RepairOrdersViewModel.RefreshItemViewModels();
                    this.RaisePropertyChanged(nameof(this.LastNameFirst));
                }
            }
        }

        public bool AllNameComponents {
            get => this.Config.AllNameComponents;
            set {
                if (this.SetIsChanged(this.Config.Actual.AllNameComponents != value)) {
                    this.Config.Actual.AllNameComponents = value;
                    this.mainViewModel.RepairOrdersViewModel.RefreshItemViewModels();
                    this.RaisePropertyChanged(nameof(this.AllNameComponents));
                }
            }
        }

        public bool TitleCaseCustomers {
            get => this.Config.TitleCaseCustomers;
            set {
                if (this.SetIsChanged(this.Config.Actual.TitleCaseCustomers != value)) {
                    this.Config.Actual.TitleCaseCustomers = value;
                    this.mainViewModel.RepairOrdersViewModel.RefreshItemViewModels();
                    this.RaisePropertyChanged(nameof(this.TitleCaseCustomers));
                }
            }
        }

        /// <summary>
        /// No range check is made here; any int is stored and copied straight to the phone column
        /// width, including zero or negative values.
        /// </summary>
        public int PhoneColumnWidth {
            get => this.Config.PhoneColumnWidth;
            set {
                if (this.SetIsChanged(this.Config.Actual.PhoneColumnWidth != value)) {
                    this.Config.Actual.PhoneColumnWidth = value;
                    this.mainViewModel.RepairOrdersViewModel.PhoneColumn.Width = value; //Apply immediately
                    this.RaisePropertyChanged(nameof(this.PhoneColumnWidth));
                }
            }
        }

        public bool ShowPhoneColumn {
            get => this.Config.ShowPhoneColumn;
            set {
                if (this.SetIsChanged(this.Config.Actual.ShowPhoneColumn != value)) {
                    this.Config.Actual.ShowPhoneColumn = value;
                    this.mainViewModel.RepairOrdersViewModel.PhoneColumn.IsVisible = value; //Apply immediately
                    this.RaisePropertyChanged(nameof(this.ShowPhoneColumn));
                }
            }
        }

        /// <summary>
        /// The phone number display and the link mode both feed per-row phone properties, so both
        /// setters call RefreshPhoneProperties rather than rebuilding every row.
        /// </summary>
        public bool ShowPhoneNumbers {
            get => this.Config.ShowPhoneNumbers;
            set {
                if (this.SetIsChanged(this.Config.Actual.ShowPhoneNumbers != value)) {
                    this.Config.Actual.ShowPhoneNumbers = value;
                    this.mainViewModel.RepairOrdersViewModel.RefreshPhoneProperties();
                    this.RaisePropertyChanged(nameof(this.ShowPhoneNumbers));
                }
            }
        }

        public PhoneLinkMode PhoneLinkMode {
            get => this.Config.PhoneLinkMode;
            set {
                if (this.SetIsChanged(this.Config.Actual.PhoneLinkMode != value)) {
                    this.Config.Actual.PhoneLinkMode = value;
                    this.mainViewModel.RepairOrdersViewModel.RefreshPhoneProperties();
                    this.RaisePropertyChanged(nameof(this.PhoneLinkMode));
                }
            }
        }

        public bool TitleCaseVehicles {
            get => this.Config.TitleCaseVehicles;
            set {
                if (this.SetIsChanged(this.Config.Actual.TitleCaseVehicles != value)) {
                    this.Config.Actual.TitleCaseVehicles = value;
                    this.mainViewModel.RepairOrdersViewModel.RefreshItemViewModels();
                    this.RaisePropertyChanged(nameof(this.TitleCaseVehicles));
                }
            }
        }

        /// <summary>
        /// The actions setting affects both the column and the row view models, so it sets the
        /// column visibility and also refreshes the rows.
        /// </summary>
        public bool ShowActionsColumn {
            get => this.Config.ShowActionsColumn;
            set {
                if (this.SetIsChanged(this.Config.Actual.ShowActionsColumn != value)) {
                    this.Config.Actual.ShowActionsColumn = value;
                    this.mainViewModel.RepairOrdersViewModel.ActionsColumn.IsVisible = value;
                    this.mainViewModel.RepairOrdersViewModel.RefreshItemViewModels();
                    this.RaisePropertyChanged(nameof(this.ShowActionsColumn));
                }
            }
        }
        #endregion
        #region AutoRefresh
        /// <summary>
        /// The config value is stored and raised first; then the timer identified by the main view
        /// model's AutoRefreshTimerId is started or stopped so the change takes effect without
        /// saving.
        /// </summary>
        public bool AutoRefreshEnabled {
            get => this.Config.AutoRefreshEnabled;
            set {
                if (this.SetIsChanged(this.Config.Actual.AutoRefreshEnabled != value)) {
                    this.Config.Actual.AutoRefreshEnabled = value;
                    this.RaisePropertyChanged(nameof(this.AutoRefreshEnabled));

                    //Actually start/stop the timer...
                    if (value) {
                        this.timerService.StartTimer(this.mainViewModel.AutoRefreshTimerId);
                    } else {
                        this.timerService.StopTimer(this.mainViewModel.AutoRefreshTimerId);
                    }
                }
            }
        }

        /// <summary>
        /// Values outside MinValue..MaxValue from AutoRefreshUtility are dropped silently: no
        /// config write, no dirty flag and no notification. An accepted value is scaled by 1000
        /// before being handed to the timer service, so 30 becomes 30000, and doImmediate is false
        /// so the new interval does not trigger an extra run.
        /// </summary>
        public int AutoRefreshInterval {
            get => this.Config.AutoRefreshInterval;
            set {
                if (value < MinValue || value > MaxValue) {
                    return;
                }

                if (this.SetIsChanged(this.Config.Actual.AutoRefreshInterval != value)) {
                    this.Config.Actual.AutoRefreshInterval = value;
                    this.RaisePropertyChanged(nameof(this.AutoRefreshInterval));

                    //Since the timer might already be on, set the interval
                    //immediately
                    this.timerService.SetInterval(
                        this.mainViewModel.AutoRefreshTimerId,
                        this.Config.AutoRefreshInterval * 1000
                        , doImmediate: false
                    );
                }
            }
        }
        #endregion
        #region theme
        /// <summary>
        /// True only while LoadColorCollections is rebuilding ColorSchemes; SelectedAccent returns
        /// null during that time so bindings do not try to match against a half-filled list.
        /// </summary>
        private bool isResettingColors;

        /// <summary>
        /// Built once from SettingsBaseColor.AsList; SelectedTheme searches this collection by
        /// InternalName.
        /// </summary>
        public ObservableCollection<SettingsBaseColor> BaseColors { get; } =
            new ObservableCollection<SettingsBaseColor>(SettingsBaseColor.AsList);

        /// <summary>
        /// Refilled from one of the two static accent lists whenever the base theme changes.
        /// </summary>
        public ObservableCollection<SettingsColor> ColorSchemes { get; } =
            new ObservableCollection<SettingsColor>();
        /// <summary>
        /// Both accent lists are built once per type when it is first used, so switching between
        /// light and dark later only copies references into ColorSchemes.
        /// </summary>
        private static readonly IReadOnlyList<SettingsColor> _lightColors
            = CreateSettingsColors("Light");
        private static readonly IReadOnlyList<SettingsColor> _darkColors
            = CreateSettingsColors("Dark");

        /// <summary>
        /// Asks ThemeManager for a theme for every registered color scheme name combined with the
        /// given base, drops names for which no theme exists, and wraps each remaining theme in a
        /// SettingsColor.
        /// </summary>
        private static List<SettingsColor> CreateSettingsColors(string baseColorName) {
            var tm = ThemeManager.Current;

            return tm.ColorSchemes
                .Select(colorSchemeName => tm.GetTheme(baseColorName, colorSchemeName))
                .WhereNotNull()
                .Select(theme => new SettingsColor(theme))
                .ToList();
        }

        /// <summary>
        /// Chooses the light list only when ThemeBase is exactly "Light"; any other value,
        /// including a null or differently cased name, gets the dark list.
        /// </summary>
        private void LoadColorCollections() {
            if (this.isResettingColors) {
                return;
            }

            IReadOnlyList<SettingsColor> availableColors = this.Config.ThemeBase == "Light"
                ? _lightColors : _darkColors;

            // The flag is set before Clear and reset in finally, so SelectedAccent reads made
            // while the collection changes return null, and an exception while adding cannot leave
            // the guard stuck on.
            this.isResettingColors = true;
            try {
                this.ColorSchemes.Clear();
                this.ColorSchemes.AddRange(availableColors);
            } finally {
                this.isResettingColors = false;
            }
        }

        /// <summary>
        /// The getter falls back in three steps: the normalized stored name, then the default theme
        /// base, then SettingsBaseColor.Light, so it never returns null even when the stored name
        /// is unknown.
        /// </summary>
        public SettingsBaseColor SelectedTheme {
            get {
                string baseName = SettingsBaseColor.NormalizeName(this.Config.ThemeBase);

                SettingsBaseColor res = this.BaseColors
                    .SingleOrDefault(t => t.InternalName == baseName);
                if (res != null) {
                    return res;
                }
                res = this.BaseColors
                    .SingleOrDefault(t => t.InternalName == DefaultConfig.ThemeBase);
                return res ?? SettingsBaseColor.Light;
            }
            set {
                if (value == null) {
                    return;
                }

                // The theme is applied to the running application before the name is stored.
                // LoadColorCollections runs last because it picks the accent list from the stored
                // base; calling it before the store would load the accents of the previous base.
                if (this.SetIsChanged(this.Config.Actual.ThemeBase != value.InternalName)) {
                    value.Apply(ThemeManager.Current, System.Windows.Application.Current);
                    this.Config.Actual.ThemeBase = value.InternalName;
                    this.RaisePropertyChanged(nameof(this.SelectedTheme));
                    this.LoadColorCollections();
                }
            }
        }

        /// <summary>
        /// An unknown stored accent falls back to the default accent name, and Single expects
        /// exactly one scheme with that name in the current list.
        /// </summary>
        public SettingsColor SelectedAccent {
            get {
                if (this.isResettingColors) {
                    return null;
                }

                string name = this.Config.ThemeAccent;
                SettingsColor res = this.ColorSchemes
                    .SingleOrDefault(t => t.InternalName == name);
                if (res != null) {
                    return res;
                }
                return this.ColorSchemes.Single(t
                    => t.InternalName == DefaultConfig.ThemeAccent);
            }
            // A null value, for example from a list selection cleared while ColorSchemes is
            // rebuilt, is ignored so the stored accent is not overwritten.
            set {
                if (value == null) {
                    return;
                }

                if (this.SetIsChanged(this.Config.Actual.ThemeAccent != value.InternalName)) {
                    value.Apply(ThemeManager.Current, System.Windows.Application.Current);
                    this.Config.Actual.ThemeAccent = value.InternalName;
                    this.RaisePropertyChanged(nameof(this.SelectedAccent));
                }
            }
        }
        #endregion
        #region other
        public bool CheckForUpdatesOnStartup {
            get => this.Config.CheckForUpdates;
            set {
                if (this.SetIsChanged(this.Config.Actual.CheckForUpdates != value)) {
                    this.Config.Actual.CheckForUpdates = value;
                    this.RaisePropertyChanged(nameof(this.CheckForUpdatesOnStartup));
                }
            }
        }

        #region Email templates
        /// <summary>
        /// Shows the stored subject template when it has visible text, otherwise the built-in
        /// resource text, so the box is never blank.
        /// </summary>
        public string TemplateEmailROSubject {
            get {
                if (!string.IsNullOrWhiteSpace(this.Config.EmailROSubjectTemplate)) {
                    return this.Config.EmailROSubjectTemplate;
                }
                return Resources.Email_RO_Subject;
            }
            set {
                // Blank input, or input equal to the built-in text under a current-culture
                // case-insensitive compare, is stored as null. For example, typing the default
                // subject in upper case stores null and the getter shows the resource again, which
                // keeps the default in use if the resource changes.
                if (string.IsNullOrWhiteSpace(value)
                    || string.Equals(value, Resources.Email_RO_Subject, StringComparison.CurrentCultureIgnoreCase)) {

                    value = null;
                }

                // Unlike the other setters, the comparison here reads Config rather than
                // Config.Actual, while the write still goes to Config.Actual.
                if (this.SetIsChanged(this.Config.EmailROSubjectTemplate != value)) {
                    this.Config.Actual.EmailROSubjectTemplate = value;
                    this.RaisePropertyChanged(nameof(this.TemplateEmailROSubject));
                }
            }
        }

        public string TemplateEmailROBody {
            get {
                if (!string.IsNullOrWhiteSpace(this.Config.EmailROBodyTemplate)) {
                    return this.Config.EmailROBodyTemplate;
                }
                return Resources.Email_RO_Body;
            }
            set {
                if (string.IsNullOrWhiteSpace(value)
                    || string.Equals(value, Resources.Email_RO_Body, StringComparison.CurrentCultureIgnoreCase)) {

                    value = null;
                }

                if (this.SetIsChanged(this.Config.EmailROBodyTemplate != value)) {
                    this.Config.Actual.EmailROBodyTemplate = value;
                    this.RaisePropertyChanged(nameof(this.TemplateEmailROBody));
                }
            }
        }
        #endregion
        #endregion
        #endregion config properties

        #region database settings
        /// <summary>
        /// Exposes this same instance through the narrower database-settings interface.
        /// </summary>
        public ISettingsViewModelForDatabaseSettings DatabaseSettings => this;

        public DataSession MainSession => this.mainViewModel.Session;

        public DatabaseSettingsViewModel DatabaseSettingsViewModel { get; }

        IErrorLoggerService IFlatSettingsViewModel.ErrorLogger
            => this.errorLogger;

        /// <summary>
        /// Only SelectedTargetSystem and IsChanged are forwarded; the child's IsChanged change is
        /// re-raised as this view model's IsChanged so bindings and commands notice database edits.
        /// All other property names are ignored.
        /// </summary>
        private void DatabaseSettingsViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            switch (e.PropertyName) {
                case nameof(this.DatabaseSettingsViewModel.SelectedTargetSystem):
                    this.RaisePropertyChanged(nameof(Views.IFlatSettingsViewModel.SelectedTargetSystem));
                    break;
                case nameof(this.DatabaseSettingsViewModel.IsChanged):
                    this.RaisePropertyChanged(nameof(this.IsChanged));
                    break;
            }
        }
        #endregion database settings

        /// <summary>
        /// Every dependency except sqlServerTester is checked for null. The sessions argument is
        /// checked inside the base call because its SettingsFlyout session is needed before the
        /// constructor body runs.
        /// </summary>
        public SettingsFlyoutViewModel(
            MainViewModel mainViewModel,
            IDialogCoordinator metroDialogService,
            IFileDialogService fileDialogService,
            ITimerService timerService,
            Data.SqlServer.ISqlServerUtilityService sqlServerUtility,
            ISqlServerTester sqlServerTester,
            IErrorDisplayService errorDisplay,
            IErrorLoggerService errorLogger,
            IDataSessionAccessor sessions,
            EffectiveConfig effectiveConfig
        ) : base(effectiveConfig, (sessions ?? throw new ArgumentNullException(nameof(sessions))).SettingsFlyout) {
            this.mainViewModel = mainViewModel
                ?? throw new ArgumentNullException(nameof(mainViewModel));
            this.metroDialogService = metroDialogService
                ?? throw new ArgumentNullException(nameof(metroDialogService));
            this.fileDialogService = fileDialogService
                ?? throw new ArgumentNullException(nameof(fileDialogService));
            this.timerService = timerService
                ?? throw new ArgumentNullException(nameof(timerService));
            this.errorDisplay = errorDisplay
                ?? throw new ArgumentNullException(nameof(errorDisplay));
            this.errorLogger = errorLogger
                ?? throw new ArgumentNullException(nameof(errorLogger));

            this.DalrevoTextingInfoCommand = new RelayCommand(this.DalrevoTextingInfo);
            this.CheckForUpdatesCommand = new RelayCommand(this.CheckForUpdates);

            // Save and Revert are enabled only when the view model is not busy and has unsaved
            // changes; OnIsChangedChanged re-queries these predicates whenever the dirty flag
            // moves.
            this.SaveCommand = new RelayCommand(this.Save, () => this.IsNotBusy && this.IsChanged);
            this.RevertCommand = new RelayCommand(this.ReloadConfigurationFromDisk, () => this.IsNotBusy && this.IsChanged);
            this.ImportCommand = new RelayCommand(this.Import);
            this.ExportCommand = new RelayCommand(this.Export);

            this.LoadedEventCommand = new RelayCommand(this.Loaded);

            // The child view model gets this instance twice, once for each interface parameter,
            // and shares the same effective config and flyout session.
            this.DatabaseSettingsViewModel = new DatabaseSettingsViewModel(
                 this
               , this
               , effectiveConfig
               , sqlServerUtility ?? throw new ArgumentNullException(nameof(sqlServerUtility))
               , sqlServerTester
               , sessions.SettingsFlyout
            );
            // Subscribed after the child is created so its target-system and dirty-state changes
            // flow back through this view model.
            DatabaseSettingsViewModel.PropertyChanged += this.DatabaseSettingsViewModel_PropertyChanged;

            // Fills ColorSchemes for the current base theme so SelectedAccent can resolve a value
            // on the first binding read.
            this.LoadColorCollections();
        }

        Views.BusyViewModel Views.IFlatSettingsViewModel.AsBusyViewModel => this;

        /// <summary>
        /// Reads and writes go straight to the child view model, which keeps the only stored value.
        /// </summary>
        Views.SettingsTargetSystem Views.IFlatSettingsViewModel.SelectedTargetSystem {
            get => this.DatabaseSettingsViewModel.SelectedTargetSystem;
            set { this.DatabaseSettingsViewModel.SelectedTargetSystem = value; }
        }

        void Views.IFlatSettingsViewModel.SetSelectedTargetSystemByUserFromAutoconfigureList(
            DataSourceDefaultConfig config
        ) => this.DatabaseSettingsViewModel.SetSelectedTargetSystemByUserFromAutoconfigureList(config);

        #region load/save


        #region general
        public RelayCommand LoadedEventCommand { get; }

        /// <summary>
        /// Runs from the view's loaded event; the flyout opens at startup only when the
        /// command-line arguments exist and request it, and stays closed when there are no
        /// arguments.
        /// </summary>
        private void Loaded() {
            this.SetStatus(SettingsViewModelStatus.Constructed);

            this.FlyoutIsOpen = VelsaVelApplication.CommandLineArgs?.ShowSettingsOnStartup
                ?? false;
        }

        public bool FlyoutIsOpen {
            get => this.flyoutIsOpen;
            set {
                // The field is stored and raised first, and the one-time load happens only on the
                // first transition to true.
                this.Set(nameof(this.FlyoutIsOpen), ref this.flyoutIsOpen, value);

                if (value && !this.hasBeenOpenedYet) {
                    this.hasBeenOpenedYet = true;
                    this.OnVisibleForFirstTime();
                }
            }
        }

        /// <summary>
        /// Task.Yield lets the FlyoutIsOpen setter return before the reload starts. Loading the
        /// database area must not count as a user edit, so the dirty flag is expected to be false
        /// afterwards and an exception is raised through this async void method when it is not.
        /// </summary>
        private async void OnVisibleForFirstTime() {
            await Task.Yield();
            await this.DatabaseSettingsViewModel.ReloadDatabaseAreaAsync().ContinueOnCapturedContext();

            if (this.IsChanged) {
                throw new InvalidOperationException("IsChanged must be false at this point.");
            }
        }


        /// <summary>
        /// Called by the base when IsChanged changes, so that buttons bound to Save and Revert
        /// enable or disable at once.
        /// </summary>
        protected override void OnIsChangedChanged() {
            this.SaveCommand.NotifyCanExecuteChanged();
            this.RevertCommand.NotifyCanExecuteChanged();
        }

        #endregion general
        #region save


        public RelayCommand SaveCommand { get; }

        public RelayCommand RevertCommand { get; }

        public RelayCommand ExportCommand { get; }

        public RelayCommand ImportCommand { get; }


        /// <summary>
        /// An invalid database state stops the save with a dialog and leaves the dirty flag as it
        /// was. Otherwise the busy depth wraps the whole save, and the finally block releases it
        /// even when SaveInnerAsync throws.
        /// </summary>
        private async void Save() {
            if (this.DatabaseSettingsViewModel.DatabaseSettings.DatabaseSettingsState
                == DbSettingsState.Invalid
            ) {
                await this.metroDialogService.ShowMessageAsync(
                    context: this.mainViewModel,
                    title: Resources.Settings_SaveError,
                    message: "Cannot save settings - there are missing or invalid values."
                ).ContinueOnCapturedContext();
                return;
            }

            this.IncrementBusyDepth("Saving configuration...");
            try {
                await this.SaveInnerAsync().ContinueOnCapturedContext();

                // Cleared once SaveInnerAsync has returned, which also disables Save and Revert
                // through OnIsChangedChanged.
                this.IsChanged = false;

            } finally {
                this.DecrementBusyDepth();
            }
        }

        /// <summary>
        /// Decides between a full data-source switch and a plain config write by comparing the
        /// connection string with an ordinal compare and the target system against the stored
        /// config.
        /// </summary>
        private async Task SaveInnerAsync() {
            string newReadOnlyConnString = this.DatabaseSettingsViewModel.DatabaseSettings.ReadOnlyConnectionString;

            if (!string.Equals(this.Config.ConnectionString, newReadOnlyConnString)
                || this.Config.TargetSystem != this.DatabaseSettingsViewModel.SelectedTargetSystem.TargetSystem) {

                // Both values are written into Actual before Save so the file and the session
                // switch below use the same connection data.
                this.Config.Actual.ConnectionString = newReadOnlyConnString;
                this.Config.Actual.TargetSystem = this.DatabaseSettingsViewModel.SelectedTargetSystem.TargetSystem;
                try {
                    this.Config.Actual.Save(); //Handles any null CS.
                } catch (InvalidOperationException ex) {
                    SavedExceptionDetails details = this.errorLogger.SaveException(
                        isSerious: true,
                        humanReadableMessage: Resources.Settings_SaveError,
                        exception: ex,
                        location: $"{nameof(SettingsFlyoutViewModel)}.{nameof(SaveInnerAsync)}"
                    );
                    await this.errorDisplay.ShowErrorMessageAsync(details).ContinueOnCapturedContext();
                    return;
                }

                // The flyout's own session and the main session are pointed at the same target
                // system, connection string and shop id taken back from the config.
                this.Session.UseDataSource(
                    this.Config.TargetSystem,
                    this.Config.ConnectionString,
                    this.Config.ShopId
                );
                this.MainSession.UseDataSource(
                    this.Config.TargetSystem,
                    this.Config.ConnectionString,
                    this.Config.ShopId
                );

                // ShopsSupported and the child view model are raised so bindings that depend on
                // the data source re-read, and then the database area is reloaded against the new
                // source.
                this.RaisePropertyChanged(nameof(this.ShopsSupported));
                this.RaisePropertyChanged(nameof(this.DatabaseSettingsViewModel));

                await this.DatabaseSettingsViewModel.ReloadDatabaseAreaAsync().ContinueOnCapturedContext();
            } else {
                // Same write and error handling as above, with no session switch because the data
                // source did not change.
                try {
                    this.Config.Actual.Save(); //Handles any null CS.
                } catch (InvalidOperationException ex) {
                    //The connection string is the same as before, or both are null,
                    //so there is no need to re-login.
                    SavedExceptionDetails details = this.errorLogger.SaveException(
                        isSerious: true,
                        humanReadableMessage: Resources.Settings_SaveError,
                        exception: ex,
                        location: $"{nameof(SettingsFlyoutViewModel)}.{nameof(SaveInnerAsync)}"
                    );
                    await this.errorDisplay.ShowErrorMessageAsync(details).ContinueOnCapturedContext();
                }
            }
        }

        /// <summary>
        /// Revert replaces the whole in-memory config with the file on disk (the defaults when there
        /// is no file). Unsaved edits from every section are dropped.
        /// </summary>
        private async void ReloadConfigurationFromDisk() {
            // The busy depth is held for the whole reload and released in finally even if loading
            // the file throws.
            this.IncrementBusyDepth("Loading configuration...");
            try {
                ActualConfig newActual = ActualConfig.LoadFromExe(
                    ActualConfig.EntryAssemblyFileName, allowRegistry: true
                );
                this.Config.Actual = newActual;
                // The database area is reloaded before the blanket notification so bindings read
                // the new database values as well as the new config.
                await this.DatabaseSettingsViewModel.ReloadDatabaseAreaAsync().ContinueOnCapturedContext();

                // A null property name tells bindings that every property changed; the dirty flag
                // is cleared afterwards so the reload itself does not leave Save enabled.
                this.RaisePropertyChanged(null); //Everything changed
                this.IsChanged = false;
            } finally {
                this.DecrementBusyDepth();
            }
        }

        /// <summary>
        /// Each setting in the source is applied only when it has a value, and always through the
        /// public setters, so grid columns, the timer and the dirty flag react exactly as for a
        /// user edit; out-of-range refresh intervals are dropped by that setter.
        /// </summary>
        public void ApplyDataSourceDefaultConfiguration(
            DataSourceDefaultConfig source
            , bool overrideCurrentUIConnectionStringWithDefaultConfigCS
        ) {
            if (source == null) {
                throw new ArgumentNullException(nameof(source));
            }

            #region columns
            if (source.AllNameComponents.HasValue) {
                this.AllNameComponents = source.AllNameComponents.Value;
            }

            if (source.AutoRefreshEnabled.HasValue) {
                this.AutoRefreshEnabled = source.AutoRefreshEnabled.Value;
            }

            if (source.AutoRefreshInterval.HasValue) {
                this.AutoRefreshInterval = source.AutoRefreshInterval.Value;
            }

            if (source.LastNameFirst.HasValue) {
                this.LastNameFirst = source.LastNameFirst.Value;
            }

            if (source.PhoneColumnWidth.HasValue) {
                this.PhoneColumnWidth = source.PhoneColumnWidth.Value;
            }

            if (source.PhoneLinkMode.HasValue) {
                this.PhoneLinkMode = source.PhoneLinkMode.Value;
            }

            if (source.ShowActionsColumn.HasValue) {
                this.ShowActionsColumn = source.ShowActionsColumn.Value;
            }

            if (source.ShowEstimateColumn.HasValue) {
                this.ShowEstimateColumn = source.ShowEstimateColumn.Value;
            }

            if (source.ShowInvoiceColumn.HasValue) {
                this.ShowInvoiceColumn = source.ShowInvoiceColumn.Value;
            }

            if (source.ShowPhoneColumn.HasValue) {
                this.ShowPhoneColumn = source.ShowPhoneColumn.Value;
            }

            if (source.ShowPhoneNumbers.HasValue) {
                this.ShowPhoneNumbers = source.ShowPhoneNumbers.Value;
            }

            if (source.ShowPrimaryKeyColumn.HasValue) {
                this.ShowPrimaryKeyColumn = source.ShowPrimaryKeyColumn.Value;
            }

            if (source.ShowStatusColumn.HasValue) {
                this.ShowStatusColumn = source.ShowStatusColumn.Value;
            }

            if (source.TitleCaseCustomers.HasValue) {
                this.TitleCaseCustomers = source.TitleCaseCustomers.Value;
            }

            if (source.TitleCaseVehicles.HasValue) {
                this.TitleCaseVehicles = source.TitleCaseVehicles.Value;
            }

            if (source.ShowDateAppointmentColumn.HasValue) {
                this.ShowDateAppointmentColumn = source.ShowDateAppointmentColumn.Value;
            }

            if (source.ShowDateArrivedColumn.HasValue) {
                this.ShowDateArrivedColumn = source.ShowDateArrivedColumn.Value;
            }

            if (source.ShowDateCreatedColumn.HasValue) {
                this.ShowDateCreatedColumn = source.ShowDateCreatedColumn.Value;
            }

            if (source.ShowDateDueColumn.HasValue) {
                this.ShowDateDueColumn = source.ShowDateDueColumn.Value;
            }

            if (source.ShowDateFinishedColumn.HasValue) {
                this.ShowDateFinishedColumn = source.ShowDateFinishedColumn.Value;
            }

            if (source.ShowDatePaidColumn.HasValue) {
                this.ShowDatePaidColumn = source.ShowDatePaidColumn.Value;
            }

            if (source.ShowDatePromisedColumn.HasValue) {
                this.ShowDatePromisedColumn = source.ShowDatePromisedColumn.Value;
            }
            #endregion

            #region db and shops
            // The current UI connection string is read before any change so it can be kept when
            // the source should not replace it.
            string existingUIConnectionString = this.DatabaseSettingsViewModel.DatabaseSettings.ReadOnlyConnectionString;
            if (source.ConnectionString != null) {
                bool uiCSisNull = string.IsNullOrWhiteSpace(existingUIConnectionString);
                bool settingsStateIsInvalid
                    = this.DatabaseSettingsViewModel.DatabaseSettings.DatabaseSettingsState == DbSettingsState.Invalid;

                // The source connection string replaces the UI one when the caller asks for it,
                // when the UI string is blank, or when the current database settings are invalid.
                // For example, with the flag false and a valid UI string "A", a source string "B"
                // is ignored and "A" is repopulated under the source target system.
                if (overrideCurrentUIConnectionStringWithDefaultConfigCS
                    || uiCSisNull || settingsStateIsInvalid
                ) {
                    this.DatabaseSettingsViewModel.DatabaseSettings.PopulateFromConnectionString(
                        source.TargetSystem,
                        source.ConnectionString
                    );
                } else {
                    this.DatabaseSettingsViewModel.DatabaseSettings.PopulateFromConnectionString(
                        source.TargetSystem,
                        existingUIConnectionString
                    );
                }
            } else {
                //No connection string specified, so just set the target system and keep the existing connection string
                this.DatabaseSettingsViewModel.DatabaseSettings.PopulateFromConnectionString(
                    source.TargetSystem,
                    existingUIConnectionString
                );
            }
            #endregion
        }

        /// <summary>
        /// Suggested file name for both the save and the open dialog, together with an ini-only
        /// filter built once per type.
        /// </summary>
        private const string _importExportFileName = "VelsaVelSettings.ini";
        private static readonly FileFilters _importExportConfigFilters
            = FileFilters.Create(new FileFilter(
                Resources.Settings_ImportExport_IniFilterName,
                "ini"
            ));

        /// <summary>
        /// Starts the save dialog on the desktop; a null path means the dialog was cancelled and
        /// nothing is written.
        /// </summary>
        private async void Export() {

            string iniPath = this.fileDialogService.ShowFileSaveDialog(
                ownerViewModel: this,
                title: Resources.Settings_ImportExport_SfdTitle,
                initialDirectory: Environment.GetFolderPath(
                    Environment.SpecialFolder.Desktop
                ),
                initialFileName: _importExportFileName,
                filters: _importExportConfigFilters
            );
            if (iniPath == null) {
                return;
            }
            try {
                // Writes the Actual config to the chosen file with no cancellation token. Any
                // exception is logged as serious and shown, and the dirty flag stays untouched.
                await this.Config.Actual.ExportAsync(iniPath, default).ContinueOnCapturedContext();
            } catch (Exception ex) {
                SavedExceptionDetails details = this.errorLogger.SaveException(
                    isSerious: true,
                    humanReadableMessage: Resources.Settings_ExportError,
                    exception: ex,
                    location: $"{nameof(SettingsFlyoutViewModel)}.{nameof(SaveInnerAsync)}"
                );
                await this.errorDisplay.ShowErrorMessageAsync(details).ContinueOnCapturedContext();
            }
        }

        /// <summary>
        /// A cancelled dialog or a path that no longer exists ends the import without a message.
        /// </summary>
        private async void Import() {
            string path = this.fileDialogService.ShowSingleSelectFileOpenDialog(
                ownerViewModel: this,
                title: Resources.Settings_ImportExport_OfdTitle,
                initialDirectory: Environment.GetFolderPath(
                    Environment.SpecialFolder.Desktop
                ),
                defaultFileName: _importExportFileName,
                filters: _importExportConfigFilters
            );
            if (path == null || !System.IO.File.Exists(path)) {
                return;
            }
            try {
                // After a successful import into Actual the notice is shown and the flyout is
                // marked changed, which enables Save and Revert; a failure is logged and shown
                // instead.
                await this.Config.Actual.ImportAsync(path).ContinueOnCapturedContext();

                this.ImportMessage = Resources.Settings_ImportNotice;
                this.IsChanged = true;
            } catch (Exception ex) {
                SavedExceptionDetails details = this.errorLogger.SaveException(
                    isSerious: true,
                    humanReadableMessage: Resources.Settings_ImportError,
                    exception: ex,
                    location: $"{nameof(SettingsFlyoutViewModel)}.{nameof(SaveInnerAsync)}"
                );
                await this.errorDisplay.ShowErrorMessageAsync(details).ContinueOnCapturedContext();
            }
        }

        /// <summary>
        /// Shown after an import; it is set only by Import.
        /// </summary>
        private string importMessage;
        public string ImportMessage {
            get => this.importMessage;
            set => this.Set(nameof(this.ImportMessage), ref this.importMessage, value);
        }
        #endregion save
        #region links


        public RelayCommand CheckForUpdatesCommand { get; }

        public async void CheckForUpdates() {
            // Asked for by the user: always checks, offers optional updates and reports "up to date" too.
            await this.mainViewModel.CheckForUpdateAsync(
                verbose: true,
                promptOptional: true,
                cancellationToken: default
            ).ContinueOnCapturedContext();
        }

        public RelayCommand DalrevoTextingInfoCommand { get; }

        /// <summary>
        /// Opens whatever URL the config holds for the texting information link.
        /// </summary>
        public void DalrevoTextingInfo() {
            VelsaVelApplication.OpenUri(this.Config.DalrevoUrlTextingInfo);
        }
        #endregion links
        #endregion


        /// <summary>
        /// Status values are loaded by the repair-orders view model so the flyout uses the same
        /// list as the grid.
        /// </summary>
        protected override Task<IReadOnlyList<RepairOrderStatus>> LoadStatusValuesAsync()
            => this.mainViewModel.RepairOrdersViewModel.LoadStatusValuesAsync();

        /// <summary>
        /// Reports the outcome in QuickListTestMessage instead of throwing: on success it formats
        /// the number of pushed repair orders, for example 12, into the success text, and on
        /// failure it puts the exception message into the failure text.
        /// </summary>
        protected override async void QuickListTest() {
            try {
                int count = await this.mainViewModel.RepairOrdersViewModel
                    .TestPushRepairOrdersAsync().ContinueOnCapturedContext();
                this.QuickListTestMessage = Resources.Settings_QuickListTest_Success.Fmt(count);
            } catch (Exception ex) {
                this.QuickListTestMessage = Resources.Settings_QuickListTest_Failed.Fmt(ex.Message);
            }
        }
        /// <summary>
        /// Built once when the instance is created, from the application's current version.
        /// </summary>
        public string VersionInfo { get; } = "VelsaVel " + VelsaVelApplication.CurrentVersion;
    }
}
