/*
 * Drives the settings flyout's lifetime and its commands. The first opening reloads the database
 * area, and Save, Revert, Import and Export move configuration between this view-model, the
 * configuration file and ini files the user picks. Save and Revert bracket their work with
 * IncrementBusyDepth and DecrementBusyDepth; that busy state, together with IsChanged, gates both
 * commands. Saving rebuilds the data service only when the connection string or target system
 * differs from the stored one. Failures while saving, importing or exporting are logged through
 * the error logger and shown through the error display service.
 */
using GalaSoft.MvvmLight.CommandWpf;
using MahApps.Metro.Controls.Dialogs;
using VelsaVel.Config;
using VelsaVel.Model;
using VelsaVel.Services;
using Sfcd.Utility;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Controls;
using Action = System.Action;

namespace VelsaVel.Views
{
	public sealed partial class SettingsViewModel
	{
		#region Properties
		#region FlyoutIsOpen
		/// <summary>
		/// Never reset, so only the first opening of the flyout starts the database reload.
		/// </summary>
		private bool _hasBeenOpenedYet;
		private bool _flyoutIsOpen;
		public bool FlyoutIsOpen
		{
			get { return _flyoutIsOpen; }
			set
			{
				Set(() => FlyoutIsOpen, ref _flyoutIsOpen, value);
				if (value && !_hasBeenOpenedYet)
				{
					_hasBeenOpenedYet = true;
					OnVisibleForFirstTime();
				}
			}
		}
		#endregion
		#endregion

		#region Command Event Handlers
		/// <summary>
		/// Runs as fire-and-forget from the property setter; the reload must leave IsChanged false,
		/// and an InvalidOperationException is thrown otherwise.
		/// </summary>
		private async void OnVisibleForFirstTime()
		{
			// Yield to allow the UI to paint before doing a relatively lengthy operation that doesn't require the UI.
			await Task.Yield();

			await DatabaseSettingsViewModel.ReloadDatabaseAreaAsync();
			if (IsChanged) throw new InvalidOperationException("IsChanged must be false at this point.");
		}
		#endregion

		#region Other event handlers
		protected override void OnIsChangedChanged()
		{
			// Re-evaluates the can-execute predicates of Save and Revert, which depend on
			// IsChanged.
			SaveCommand.RaiseCanExecuteChanged();
			RevertCommand.RaiseCanExecuteChanged();
		}
		#endregion

		#region Wrapped config values
		#region Command Wrappers
		public RelayCommand SaveCommand { get; }
		public RelayCommand RevertCommand { get; }
		public RelayCommand ExportCommand { get; }
		public RelayCommand ImportCommand { get; }

		private async void Save()
		{
			// An untested connection blocks the save with a message, and nothing is written.
			if (DatabaseSettingsViewModel.DatabaseSettings.DatabaseSettingsState == DbSettingsState.Untested)
			{
				await _dialogService.ShowMessageAsync(
					_mainViewModel, Resources.Settings_SaveError,
					"Cannot save settings - there are missing or invalid values."); return;
			}
			// The busy state covers the whole save and is lowered in finally even if the save
			// throws.
			IncrementBusyDepth();
			try
			{
				await SaveInnerAsync();
				IsChanged = false;
			}
			finally { DecrementBusyDepth(); }
		}

		private async Task SaveInnerAsync()
		{
			// Connection strings are compared ignoring case; a change to it or to the target
			// system takes the longer path that also rebuilds the data service.
			if (!String.Equals(Config.ConnectionString, DatabaseSettingsViewModel.DatabaseSettings.ConnectionString, StringComparison.OrdinalIgnoreCase) ||
				!(Config.TargetSystem == DatabaseSettingsViewModel.SelectedTargetSystem.TargetSystem))
			{
				Config.Actual.ConnectionString = DatabaseSettingsViewModel.DatabaseSettings.ConnectionString;
				Config.Actual.TargetSystem = DatabaseSettingsViewModel.SelectedTargetSystem.TargetSystem;
				// On failure the new values stay in Config.Actual, but the method returns before
				// the data service is rebuilt.
				try { VelsaVelApplication.Configuration.Actual.Save(); }
				catch (InvalidOperationException ex)
				{
					var details = _errorLogger.SaveException("SettingsViewModel.SaveInnerAsync", true, Resources.Settings_SaveError, ex);
					await _errorDisplay.ShowErrorMessageAsync(details);
					return;
				}
				// Once the file is written, the data service is rebuilt from configuration and
				// dependent bindings are notified, then the database area is reloaded against the
				// new source.
				VelsaVelApplication.InitializeDataServiceFromConfiguration();
				RaisePropertyChanged("ShopsSupported");
				RaisePropertyChanged(nameof(DatabaseSettingsViewModel));
				RaisePropertyChanged(nameof(ShowTemplateEmailDI));
				await DatabaseSettingsViewModel.ReloadDatabaseAreaAsync();
			}
			else
			{
				try { VelsaVelApplication.Configuration.Actual.Save(); }
				catch (InvalidOperationException ex)
				{
					var details = _errorLogger.SaveException("SettingsViewModel.SaveInnerAsync", true, Resources.Settings_SaveError, ex);
					await _errorDisplay.ShowErrorMessageAsync(details);
				}
			}
		}

		private async void ReloadConfigurationFromDisk()
		{
			IncrementBusyDepth();
			try
			{
				// Discards in-memory edits by loading configuration from the executable's file and
				// replacing Config.Actual.
				var actual = ActualConfig.LoadFromExe(ActualConfig.EntryAssemblyFileName, true);
				VelsaVelApplication.Configuration.Actual = actual;
				await DatabaseSettingsViewModel.ReloadDatabaseAreaAsync();
				// A null property name notifies every binding, so all wrapped properties re-read
				// the loaded values; IsChanged is cleared last, after the reload steps.
				RaisePropertyChanged(null);
				IsChanged = false;
			}
			finally { DecrementBusyDepth(); }
		}

		/// <summary>
		/// Copies each value the source defines through the public setters, so grids, timer and
		/// IsChanged update exactly as for a user edit; an out-of-range interval is ignored by its
		/// setter.
		/// </summary>
		public void ApplyDataSourceDefaultConfiguration(DataSourceDefaultConfig source, bool overrideConnectionString)
		{
			// Edge cases.
			if (source == null) throw new ArgumentNullException(nameof(source));

			if (source.AllNameComponents.HasValue) AllNameComponents = source.AllNameComponents.Value;
			if (source.AutoRefreshEnabled.HasValue) AutoRefreshEnabled = source.AutoRefreshEnabled.Value;
			if (source.AutoRefreshInterval.HasValue) AutoRefreshInterval = source.AutoRefreshInterval.Value;
			if (source.LastNameFirst.HasValue) LastNameFirst = source.LastNameFirst.Value;
			if (source.PhoneColumnWidth.HasValue) PhoneColumnWidth = source.PhoneColumnWidth.Value;
			if (source.PhoneLinkMode.HasValue) PhoneLinkMode = source.PhoneLinkMode.Value;
			if (source.ShowActionsColumn.HasValue) ShowActionsColumn = source.ShowActionsColumn.Value;
			if (source.ShowDateColumn.HasValue) ShowDateColumn = source.ShowDateColumn.Value;
			if (source.ShowEstimateColumn.HasValue) ShowEstimateColumn = source.ShowEstimateColumn.Value;
			if (source.ShowInvoiceColumn.HasValue) ShowInvoiceColumn = source.ShowInvoiceColumn.Value;
			if (source.ShowPhoneColumn.HasValue) ShowPhoneColumn = source.ShowPhoneColumn.Value;
			if (source.ShowPhoneNumbers.HasValue) ShowPhoneNumbers = source.ShowPhoneNumbers.Value;
			if (source.ShowPrimaryKeyColumn.HasValue) ShowPrimaryKeyColumn = source.ShowPrimaryKeyColumn.Value;
			if (source.ShowStatusColumn.HasValue) ShowStatusColumn = source.ShowStatusColumn.Value;
			if (source.TitleCaseCustomers.HasValue) TitleCaseCustomers = source.TitleCaseCustomers.Value;
			if (source.TitleCaseVehicles.HasValue) TitleCaseVehicles = source.TitleCaseVehicles.Value;

			if (source.ConnectionString != null)
			{
				var isBlank = String.IsNullOrWhiteSpace(DatabaseSettingsViewModel.DatabaseSettings.ConnectionString);
				var isInvalid = DatabaseSettingsViewModel.DatabaseSettings.DatabaseSettingsState == DbSettingsState.Invalid;
				// The connection string is replaced when overriding is requested or the current
				// one is blank or invalid; a valid current string with overrideConnectionString
				// false is kept.
				if (overrideConnectionString || isBlank || isInvalid)
					DatabaseSettingsViewModel.DatabaseSettings.ConnectionString = source.ConnectionString;
			}
		}

		private async void Export()
		{
			var path = _fdService.ShowFileSaveDialog(
				this,
				Resources.Settings_ImportExport_SfdTitle,
				Environment.GetFolderPath(Environment.SpecialFolder.Desktop),
				_importExportFileName,
				_importExportConfigFilters);
			// No path from the dialog ends the export without action.
			if (path == null) return;

			try { await VelsaVelApplication.Configuration.Actual.ExportAsync(path); }
			catch (Exception ex)
			{
				var details = _errorLogger.SaveException("SettingsViewModel.SaveInnerAsync", true, Resources.Settings_ExportError, ex);
				await _errorDisplay.ShowErrorMessageAsync(details);
			}
		}

		private async void Import()
		{
			var path = _fdService.ShowSingleSelectFileOpenDialog(
				this,
				Resources.Settings_ImportExport_OfdTitle,
				Environment.GetFolderPath(Environment.SpecialFolder.Desktop),
				_importExportFileName,
				_importExportConfigFilters);
			// A null path or a file that no longer exists ends the import quietly.
			if (path == null || !File.Exists(path)) return;

			try
			{
				await VelsaVelApplication.Configuration.Actual.ImportAsync(path);
				ImportMessage = Resources.Settings_ImportNotice;
				// IsChanged is set so Save and Revert become available for the imported values.
				IsChanged = true;
			}
			catch (Exception ex)
			{
				var details = _errorLogger.SaveException("SettingsViewModel.SaveInnerAsync", true, Resources.Settings_ImportError, ex);
				await _errorDisplay.ShowErrorMessageAsync(details);
			}
		}
		#endregion

		#region ImportMessage
		private string _importMessage;
		public string ImportMessage
		{
			get { return _importMessage; }
			set { Set(() => ImportMessage, ref _importMessage, value); }
		}
		#endregion

		#region Check for Updates
		public RelayCommand CheckForUpdatesCommand { get; }
		/// <summary>
		/// Starts the update check without awaiting its task.
		/// </summary>
		public void CheckForUpdates() { _mainViewModel.CheckForUpdateAsync(true, true); }
		#endregion

		#region DALREVO Texting Info
		public RelayCommand DalrevoTextingInfoCommand { get; }
		/// <summary>
		/// Opens the texting-info address held in configuration.
		/// </summary>
		public void DalrevoTextingInfo() { VelsaVelApplication.OpenUri(VelsaVelApplication.Configuration.DalrevoUrlTextingInfo); }
		#endregion

		#region Control methods
		/// <summary>
		/// Status values come from the repair-order view-model.
		/// </summary>
		protected override Task<System.Collections.Generic.IList<RepairOrderStatus>> LoadStatusValuesAsync()
		{ return _mainViewModel.RepairOrdersViewModel.LoadStatusValuesAsync(); }

		/// <summary>
		/// Reports the number of repair orders pushed by the test, or the exception message on
		/// failure, through QuickListTestMessage; no exception leaves the method.
		/// </summary>
		protected override async void QuickListTest()
		{
			try
			{
				var count = await _mainViewModel.RepairOrdersViewModel.TestPushRepairOrdersAsync();
				QuickListTestMessage = Resources.Settings_QuickListTest_Success.FormatCurrent(count);
			}
			catch (Exception ex) { QuickListTestMessage = Resources.Settings_QuickListTest_Failed.FormatCurrent(ex.Message); }
		}
		#endregion
		#endregion
	}
}
