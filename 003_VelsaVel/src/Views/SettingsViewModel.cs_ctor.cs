/*
 * Builds the settings view-model from its services, creates its commands and the nested database
 * settings view-model, and relays that child's changes to its own bindings. Save and Revert are
 * enabled only while not busy and with unsaved changes. The Loaded command marks the view-model as
 * constructed and opens the flyout when the command line asks for it, which starts the first
 * database reload.
 */
using System;
using System.Data.SqlClient;
using MahApps.Metro.Controls.Dialogs;
using MahApps.Metro.Controls;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight;
using VelsaVel.Config;
using VelsaVel.Data;
using VelsaVel.Services;

namespace VelsaVel.Views
{
	public sealed partial class SettingsViewModel
	{
		public SettingsViewModel(
			MainViewModel mainViewModel,
			IDataService dataService,
			IDialogCoordinator metroDialogService,
			IFileDialogService fileDialogService,
			ITimerService timerService,
			ISqlServerUtilityService sqlServerUtility,
			IErrorDisplayService errorDisplay,
			IErrorLoggerService errorLogger)
			: base(VelsaVelApplication.Configuration, dataService)
		{
			// Every service is required; a null one throws before any field is set.
			if (mainViewModel == null) throw new ArgumentNullException(nameof(mainViewModel));
			if (metroDialogService == null) throw new ArgumentNullException(nameof(metroDialogService));
			if (fileDialogService == null) throw new ArgumentNullException(nameof(fileDialogService));
			if (timerService == null) throw new ArgumentNullException(nameof(timerService));
			if (errorDisplay == null) throw new ArgumentNullException(nameof(errorDisplay));
			if (errorLogger == null) throw new ArgumentNullException(nameof(errorLogger));
			if (sqlServerUtility == null) throw new ArgumentNullException(nameof(sqlServerUtility));
			if (dataService == null) throw new ArgumentNullException(nameof(dataService));

			_mainViewModel = mainViewModel;
			_dialogService = metroDialogService;
			_fdService = fileDialogService;
			_timerService = timerService;
			_errorDisplay = errorDisplay;
			_errorLogger = errorLogger;

			DalrevoTextingInfoCommand = new RelayCommand(DalrevoTextingInfo);
			CheckForUpdatesCommand = new RelayCommand(CheckForUpdates);
			// The can-execute predicate is re-queried from OnIsChangedChanged whenever IsChanged
			// flips.
			SaveCommand = new RelayCommand(Save, () => IsNotBusy && IsChanged);
			RevertCommand = new RelayCommand(ReloadConfigurationFromDisk, () => IsNotBusy && IsChanged);
			ImportCommand = new RelayCommand(Import);
			ExportCommand = new RelayCommand(Export);
			LoadedEventCommand = new RelayCommand(Loaded);

			DatabaseSettingsViewModel = new DatabaseSettingsViewModel(this, this, VelsaVelApplication.Configuration, sqlServerUtility, dataService);
			// Subscribing lets the child's changes reach bindings on this view-model.
			DatabaseSettingsViewModel.PropertyChanged += DatabaseSettingsViewModel_PropertyChanged;
		}

		public DatabaseSettingsViewModel DatabaseSettingsViewModel { get; }

		IErrorLoggerService IFlatSettingsViewModel.ErrorLogger
		{
			get { return _errorLogger; }
		}

		private void DatabaseSettingsViewModel_PropertyChanged(
			object sender,
			System.ComponentModel.PropertyChangedEventArgs e)
		{
			// Only target-system and IsChanged changes are forwarded, so bindings to those names
			// on this view-model update as well; other child properties are ignored.
			switch (e.PropertyName)
			{
				case nameof(DatabaseSettingsViewModel.SelectedTargetSystem):
					RaisePropertyChanged("SelectedTargetSystem");
					break;
				case nameof(DatabaseSettingsViewModel.IsChanged):
					RaisePropertyChanged(nameof(IsChanged));
					break;
			}
		}

		BusyViewModel IFlatSettingsViewModel.AsBusyViewModel
		{
			get { return this; }
		}

		SettingsTargetSystem IFlatSettingsViewModel.SelectedTargetSystem
		{
			// The target system lives in the child; this interface member reads and writes it
			// there.
			get { return DatabaseSettingsViewModel.SelectedTargetSystem; }
			set { DatabaseSettingsViewModel.SelectedTargetSystem = value; }
		}

		void IFlatSettingsViewModel.SetSelectedTargetSystemByUserFromAutoconfigureList(DataSourceDefaultConfig config)
		{
			DatabaseSettingsViewModel.SetSelectedTargetSystemByUserFromAutoconfigureList(config);
		}

		#region Loaded
		public RelayCommand LoadedEventCommand { get; }

		private void Loaded()
		{
			SetStatus(SettingsViewModelStatus.Constructed);
			// Setting FlyoutIsOpen to true here triggers the one-time database reload.
			FlyoutIsOpen = VelsaVelApplication.CommandLineArgs.ShowSettingsOnStartup;
		}
		#endregion
	}
}
