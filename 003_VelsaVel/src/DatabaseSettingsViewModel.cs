/*
 * Drives the database part of a settings screen: the user picks a target system, and the panel
 * shows the one per-database settings view model that fits its database type while hiding the
 * rest. Picking a target system marks the holder changed, broadcasts a ShopsSupported change, and
 * then, without awaiting, applies either an autodiscovered configuration or the factory default.
 * The autoconfigure command runs network discovery on a worker thread with a cancellable token. It
 * applies a single result directly or lists several for the user to choose from.
 * ReloadDatabaseAreaAsync repopulates the current panel from the saved config and restores the
 * holder's changed flag afterwards.
 */
namespace VelsaVel
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Linq;
	using System.Threading;
	using System.Threading.Tasks;
	using System.Windows;
	using CommunityToolkit.Mvvm.Input;
	using ExhaustiveMatching;
	using VelsaVel.Config;
	using VelsaVel.Data;
	using VelsaVel.Services;
	using VelsaVel.Views;
	using Sfcd.Utility;

	public sealed class DatabaseSettingsViewModel : ClientBusyViewModel
	{
		private readonly IFlatSettingsViewModel flatSettingsViewModel;

		private readonly ISettingsViewModelForDatabaseSettings parentViewModel;

		private bool autoconfigureTargetSystemCancelCommandVisible;

		private bool autoconfigureTargetSystemCancelCommandEnabled;

		/// <summary>
		/// Non-null only while an autoconfigure run is in progress. It blocks a second run and is
		/// the sole condition for enabling the cancel command.
		/// </summary>
		private CancellationTokenSource autoconfigureTargetSystemCts;

		private string autoconfigureMessage;

		private bool autoconfigureListVisible;

		/// <summary>
		/// Used by ShowDbSettingsControlForTargetSystem when no entry in TargetSystems has the
		/// requested value, so the selection never becomes null.
		/// </summary>
		private readonly SettingsTargetSystem settingsForUnsupportedTarget;

		/// <summary>
		/// Written directly by ShowDbSettingsControlForTargetSystem, which bypasses the setter.
		/// That path sets no changed flag and applies no defaults; the setter is the user path.
		/// </summary>
		private SettingsTargetSystem selectedTargetSystemValue;

		/// <summary>
		/// <paramref name="flatSettingsViewModel"/> and <paramref name="parentViewModel"/> are the
		/// settings view model that holds this panel; its busy state is shared. The panel starts on
		/// the configured target system.
		/// </summary>
		public DatabaseSettingsViewModel(
			IFlatSettingsViewModel flatSettingsViewModel,
			ISettingsViewModelForDatabaseSettings parentViewModel,
			EffectiveConfig config,
			Data.SqlServer.ISqlServerUtilityService sqlServerUtility,
			Data.SqlServer.ISqlServerTester sqlServerTester,
			DataSession session)
			: base((flatSettingsViewModel ?? throw new ArgumentNullException(nameof(flatSettingsViewModel))).AsBusyViewModel)
		{
			// Already null-checked in the argument passed to the base constructor.
			this.flatSettingsViewModel = flatSettingsViewModel;
			this.parentViewModel = parentViewModel ?? throw new ArgumentNullException(nameof(parentViewModel));
			this.Config = config ?? throw new ArgumentNullException(nameof(config));
			this.Session = session ?? throw new ArgumentNullException(nameof(session));

			this.AutoconfigureTargetSystemCommand = new RelayCommand(this.AutoconfigureTargetSystemWithDiscovery, this.CanAutoconfigureTargetSystem);
			this.AutoconfigureTargetSystemCancelCommand = new RelayCommand(this.AutoconfigureTargetSystemCancel, this.CanAutoconfigureTargetSystemCancel);
			this.AutoconfigureList = new ObservableCollection<SettingsAutoconfigure>();

			// Every enum value becomes one entry, sorted by localized name ignoring case in the
			// current culture, so the order follows the UI language.
			this.TargetSystems = new ObservableCollection<SettingsTargetSystem>(
				Enum.GetValues(typeof(TargetSystem)).Cast<TargetSystem>()
					.Select(ts => new SettingsTargetSystem(ts, ts.GetLocalizedMessage()))
					.OrderBy(sts => sts.DisplayName, StringComparer.CurrentCultureIgnoreCase));
			this.settingsForUnsupportedTarget = new SettingsTargetSystem(TargetSystem.NoData, TargetSystem.NoData.GetLocalizedMessage());

			// One view model per database panel is created up front and reused; switching target
			// systems only changes which one is visible.
			this.NoneSettings = new NoneDbSettingsViewModel(flatSettingsViewModel, session);
			this.AccessSettings = new AccessDbSettingsViewModel(flatSettingsViewModel, session);
			this.SqlServerSettings = new SqlServerDbSettingsViewModel(flatSettingsViewModel, session, sqlServerUtility, sqlServerTester);
			this.WebServiceSettings = new WebServiceSettingsViewModel(flatSettingsViewModel, session);
			this.ElevateSettings = new ElevateDbSettingsViewModel(flatSettingsViewModel, session);
			this.XBaseSettings = new XBaseDbSettingsViewModel(flatSettingsViewModel, session);
			this.AdvantageSettings = new AdvantageDbSettingsViewModel(flatSettingsViewModel, session);
			this.ProgressSettings = new ProgressDbSettingsViewModel(flatSettingsViewModel, session);

			// Selects and shows the configured target system without marking anything changed.
			this.ShowDbSettingsControlForTargetSystem(config.TargetSystem);
		}

		/// <summary>The holder's flag, named here so the holder can relay this panel's changes.</summary>
		public bool IsChanged => this.parentViewModel.IsChanged;

		public EffectiveConfig Config { get; }

		public DataSession Session { get; }

		public async Task ReloadDatabaseAreaAsync()
		{
			// Status goes back to Constructed before repopulating, and the holder then advances
			// through its later load stages. The changed flag captured here is restored at the
			// end, so filling fields during a reload does not leave the holder marked changed.
			this.parentViewModel.SetStatus(SettingsViewModelStatus.Constructed);
			bool isChangedAtLoad = this.parentViewModel.IsChanged;

			this.ShowDbSettingsControlForTargetSystem(this.Config.TargetSystem);
			// Fills whichever panel ShowDbSettingsControlForTargetSystem has just made current.
			this.DatabaseSettings.PopulateFromConnectionString(this.Config.TargetSystem, this.Config.ConnectionString);

			await this.parentViewModel
				.SetStatus_SavedDatabaseSettingsLoaded_to_ShopsLoaded_to_StatusValuesLoaded_Async()
				.ContinueOnCapturedContext();

			this.parentViewModel.IsChanged = isChangedAtLoad;
		}

		public RelayCommand AutoconfigureTargetSystemCommand { get; }

		public RelayCommand AutoconfigureTargetSystemCancelCommand { get; }

		public bool AutoconfigureTargetSystemCancelCommandVisible
		{
			get
			{
				return this.autoconfigureTargetSystemCancelCommandVisible;
			}
			set
			{
				this.Set(nameof(this.AutoconfigureTargetSystemCancelCommandVisible), ref this.autoconfigureTargetSystemCancelCommandVisible, value);
			}
		}

		public bool AutoconfigureTargetSystemCancelCommandEnabled
		{
			get
			{
				return this.autoconfigureTargetSystemCancelCommandEnabled;
			}
			set
			{
				this.Set(nameof(this.AutoconfigureTargetSystemCancelCommandEnabled), ref this.autoconfigureTargetSystemCancelCommandEnabled, value);
			}
		}

		/// <summary>
		/// Declared async void to fit RelayCommand's action signature; the true argument requests
		/// network discovery.
		/// </summary>
		private async void AutoconfigureTargetSystemWithDiscovery() =>
			await this.AutoconfigureTargetSystemAsync(true).ContinueOnCapturedContext();

		private async Task AutoconfigureTargetSystemAsync(bool networkDiscovery)
		{
			// A run already in progress makes this call do nothing.
			if (this.autoconfigureTargetSystemCts is not null)
			{
				return;
			}

			// The command's CanExecute reads IsNotBusy, so the busy state taken here covers the
			// whole run until the finally block releases it.
			this.IncrementBusyDepth("Autoconfiguring for target system...");
			this.AutoconfigureMessage = Resources.Settings_Autodiscovery_Running;
			this.AutoconfigureListVisible = false;
			this.AutoconfigureList.Clear();
			this.AutoconfigureTargetSystemCancelCommand.NotifyCanExecuteChanged();
			this.AutoconfigureTargetSystemCancelCommandEnabled = true;
			this.AutoconfigureTargetSystemCancelCommandVisible = true;
			this.autoconfigureTargetSystemCts = new CancellationTokenSource();
			var cancellationToken = this.autoconfigureTargetSystemCts.Token;
			try
			{
				// Discovery runs on the thread pool through Task.Run. The token is kept in a local
				// so the catch filter below compares against this run's token even after the field
				// is cleared.
				var discovered = await Task.Run(() => this.Session.DataService.AutodiscoverAsync(networkDiscovery, cancellationToken)).ContinueOnCapturedContext();
				// No result only sets a message; exactly one result is applied at once; several
				// are listed, and none of them is applied until the user picks one.
				if (discovered.Count == 0)
				{
					this.AutoconfigureMessage = Resources.Settings_Autodiscovery_NoResults;
				}
				else if (discovered.Count == 1)
				{
					var first = discovered[0];
					this.SetSelectedTargetSystemByUserFromAutoconfigureList(first);

					var ts = first.TargetSystem.GetLocalizedMessage();
					this.AutoconfigureMessage = Resources.Settings_Autodiscovery_Discovered.Fmt(ts);
				}
				else
				{
					this.AutoconfigureList.AddRange(discovered.Select(dsdc => new SettingsAutoconfigure(this.flatSettingsViewModel, dsdc)));
					this.AutoconfigureListVisible = true;

					var names = discovered.Select(m => m.TargetSystem.GetLocalizedMessage()).StringJoin(", ", " and ");
					this.AutoconfigureMessage = Resources.Settings_Autodiscovery_Discovered.Fmt(names);
				}
			}
			catch (OperationCanceledException oce) when (oce.CancellationToken == cancellationToken)
			{
				// Only cancellation raised for this run's token is handled; any other exception
				// propagates after the finally block runs.
				this.AutoconfigureMessage = Resources.Settings_Autodiscovery_Cancelled;
			}
			finally
			{
				// The field is cleared before the source is disposed, so the re-entry guard and
				// CanAutoconfigureTargetSystemCancel both see no run in progress. The cancel
				// button is then hidden and disabled, and the busy depth taken at the start is
				// released.
				var cts = this.autoconfigureTargetSystemCts;
				this.autoconfigureTargetSystemCts = null;
				cts?.Dispose();

				this.AutoconfigureTargetSystemCancelCommand.NotifyCanExecuteChanged();
				this.AutoconfigureTargetSystemCancelCommandVisible = false;
				this.AutoconfigureTargetSystemCancelCommandEnabled = false;
				this.DecrementBusyDepth();
			}
		}

		private void AutoconfigureTargetSystemCancel()
		{
			// Does nothing when no run is active. Disabling the button at once stops repeat clicks
			// while discovery winds down.
			this.autoconfigureTargetSystemCts?.Cancel();
			this.AutoconfigureTargetSystemCancelCommandEnabled = false;
		}

		public string AutoconfigureMessage
		{
			get
			{
				return this.autoconfigureMessage;
			}
			set
			{
				this.Set(nameof(this.AutoconfigureMessage), ref this.autoconfigureMessage, value);
			}
		}

		public bool AutoconfigureListVisible
		{
			get
			{
				return this.autoconfigureListVisible;
			}
			set
			{
				this.Set(nameof(this.AutoconfigureListVisible), ref this.autoconfigureListVisible, value);
			}
		}

		public ObservableCollection<SettingsAutoconfigure> AutoconfigureList { get; }

		public ObservableCollection<SettingsTargetSystem> TargetSystems { get; }

		public SettingsTargetSystem SelectedTargetSystem
		{
			get
			{
				return this.selectedTargetSystemValue;
			}
			set
			{
				if (value is null) throw new ArgumentNullException(nameof(value));

				var oldValue = this.selectedTargetSystemValue;
				// Entries are compared by enum value rather than by instance, so picking the same
				// system again changes nothing. oldValue is not null because the constructor
				// already set a selection.
				bool changed = oldValue.TargetSystem != value.TargetSystem;
				if (changed)
				{
					this.selectedTargetSystemValue = value;
					// changed is always true at this point, so this always marks the holder
					// changed.
					this.parentViewModel.SetIsChanged(changed);

					if (this.parentViewModel is BaseViewModel bvm)
					{
						bvm.RaisePropertyChanged("ShopsSupported", oldValue.TargetSystem, value.TargetSystem, broadcast: true);
					}

					// Not awaited, so the setter returns immediately while defaults are applied
					// under a busy scope.
					this.SetNewSelectedTargetSystemByUserAsync(value.TargetSystem);
				}
			}
		}

		/// <summary>
		/// Sets the settings to mirror the specified autodetected configuration.
		/// </summary>
		public void SetSelectedTargetSystemByUserFromAutoconfigureList(DataSourceDefaultConfig config)
		{
			if (config is null) throw new ArgumentNullException(nameof(config));

			// The panel is switched first, so the configuration is applied while the matching view
			// model is current.
			this.ShowDbSettingsControlForTargetSystem(config.TargetSystem);
			this.parentViewModel.ApplyDataSourceDefaultConfiguration(config, keepCurrentIfType: true);
		}

		private async Task SetNewSelectedTargetSystemByUserAsync(TargetSystem value)
		{
			this.ShowDbSettingsControlForTargetSystem(value);
			this.parentViewModel.SetStatus(SettingsViewModelStatus.DatabaseSettingsMutated);

			using (this.IncrementScopedBusyDepth("Applying default settings..."))
			{
				// Yielding first lets the setter that started this call return before discovery
				// begins.
				await Task.Yield();

				var discovered = await this.Session.DataService.AutodiscoverAsync(value).ContinueOnCapturedContext();
				var defaultConfig = discovered.FirstOrDefault();
				// When discovery finds nothing for this system, the factory default is applied
				// with keepCurrentIfType false; a discovered config is applied with true.
				if (defaultConfig is null)
				{
					defaultConfig = DataSourceFactory.GetDefaultConfig(value);
					this.parentViewModel.ApplyDataSourceDefaultConfiguration(defaultConfig, keepCurrentIfType: false);
				}
				else
				{
					this.parentViewModel.ApplyDataSourceDefaultConfiguration(defaultConfig, keepCurrentIfType: true);
				}
			}
		}

		private void ShowDbSettingsControlForTargetSystem(TargetSystem value)
		{
			// Falls back to the unsupported-target entry so the selection is never null.
			this.selectedTargetSystemValue = this.TargetSystems.SingleOrDefault(ts => ts.TargetSystem == value)
			                             ?? this.settingsForUnsupportedTarget;

			// Every panel is collapsed first and the current one is then made visible.
			// DatabaseSettings is itself one of these panels, picked from the selection set just
			// above, so this order leaves exactly that panel shown.
			this.NoneSettings.Visibility = Visibility.Collapsed;
			this.AccessSettings.Visibility = Visibility.Collapsed;
			this.SqlServerSettings.Visibility = Visibility.Collapsed;
			this.WebServiceSettings.Visibility = Visibility.Collapsed;
			this.ElevateSettings.Visibility = Visibility.Collapsed;
			this.XBaseSettings.Visibility = Visibility.Collapsed;
			this.AdvantageSettings.Visibility = Visibility.Collapsed;
			this.ProgressSettings.Visibility = Visibility.Collapsed;
			this.DatabaseSettings.Visibility = Visibility.Visible;

			// Raised by hand because the selection field was written directly, bypassing the
			// setter's notification.
			this.RaisePropertyChanged(nameof(this.DatabaseSettings));
			this.RaisePropertyChanged(nameof(this.SelectedTargetSystem));
		}

		public NoneDbSettingsViewModel NoneSettings { get; }

		public AccessDbSettingsViewModel AccessSettings { get; }

		public SqlServerDbSettingsViewModel SqlServerSettings { get; }

		public WebServiceSettingsViewModel WebServiceSettings { get; }

		public ElevateDbSettingsViewModel ElevateSettings { get; }

		public XBaseDbSettingsViewModel XBaseSettings { get; }

		public AdvantageDbSettingsViewModel AdvantageSettings { get; }

		public ProgressDbSettingsViewModel ProgressSettings { get; }

		public DbSettingsViewModel DatabaseSettings
		{
			get
			{
				// NoDatabase and Firebird (which has no settings panel here) both map to
				// NoneSettings; a DatabaseType added later with no case here makes ExhaustiveMatch
				// throw.
				var dbt = this.SelectedTargetSystem.TargetSystem.GetDatabaseType();
				switch (dbt)
				{
				case DatabaseType.NoDatabase:
					return this.NoneSettings;

				case DatabaseType.SqlServer:
					return this.SqlServerSettings;

				case DatabaseType.Access:
					return this.AccessSettings;

				case DatabaseType.Firebird:
					return this.NoneSettings;

				case DatabaseType.WebService:
					return this.WebServiceSettings;

				case DatabaseType.ElevateDb:
					return this.ElevateSettings;

				case DatabaseType.XBase:
					return this.XBaseSettings;

				case DatabaseType.AdvantageDb:
					return this.AdvantageSettings;

				case DatabaseType.Progress:
					return this.ProgressSettings;

				default:
					throw ExhaustiveMatch.Failed(dbt);
				}
			}
		}

		/// <summary>
		/// Depends only on the busy state shared with the holder. That state is also raised while
		/// defaults are applied after a selection.
		/// </summary>
		private bool CanAutoconfigureTargetSystem() =>
			this.IsNotBusy;

		/// <summary>
		/// True exactly while a run holds a token source.
		/// </summary>
		private bool CanAutoconfigureTargetSystemCancel() =>
			this.autoconfigureTargetSystemCts is not null;
	}
}
