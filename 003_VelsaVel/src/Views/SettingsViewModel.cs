/*
 * Exposes the application's configurable settings to the settings flyout as bindable properties,
 * each reading through Config and writing into Config.Actual. Each wrapped setter passes the
 * comparison of stored and new value to SetIsChanged and stops when that returns false. Otherwise
 * it stores the value and pushes the effect into the repair-order and due-item grids of the shared
 * MainViewModel or into the auto-refresh timer, then raises change notification. Email template
 * properties store null when the text is blank or equals the built-in resource text, so the getter
 * falls back to that resource text. Theme and accent lists are built once per process and copied
 * into per-instance collections for binding.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using MahApps.Metro;
using MahApps.Metro.Controls.Dialogs;
using VelsaVel.Config;
using VelsaVel.Model;
using VelsaVel.Services;
using Sfcd.Utility;
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;

namespace VelsaVel.Views
{
	/// <summary>
	///		Settings view-model.
	///	</summary>
	public sealed partial class SettingsViewModel : BaseSettingsViewModel, IFlatSettingsViewModel, ISettingsViewModelForDatabaseSettings
	{
		#region Fields
		/// <summary>
		/// Shared main view-model whose RepairOrdersViewModel and DueItemsViewModel grids are
		/// updated directly by the column, name and phone setters.
		/// </summary>
		private readonly MainViewModel _mainViewModel;
		private readonly IDialogCoordinator _dialogService;
		private readonly IFileDialogService _fdService;
		private readonly ITimerService _timerService;
		private readonly IErrorDisplayService _errorDisplay;
		private readonly IErrorLoggerService _errorLogger;
		/// <summary>
		/// Default file name offered by both the export and the import dialog.
		/// </summary>
		private const string _importExportFileName = "VelsaVelSettings.ini";

		/// <summary>
		/// Single filter for ini files, with no all-files entry, shared by the import and export
		/// dialogs.
		/// </summary>
		private static readonly FileFilters _importExportConfigFilters = FileFilters.Create(
			new FileFilter(Resources.Settings_ImportExport_IniFilterName, "ini"),
			includeAllFiles: false);
		#endregion

		#region Wrapped config values
		#region Grid columns
		public bool ShowPrimaryKeyColumn
		{
			get { return Config.ShowPrimaryKeyColumn; }
			set
			{
				var actual = Config.Actual.ShowPrimaryKeyColumn;
				// The comparison result goes to SetIsChanged, and when it returns false the setter
				// ends before touching config or grids; the wrapped setters below follow the same
				// pattern.
				if (!SetIsChanged(actual != value)) return;
				Config.Actual.ShowPrimaryKeyColumn = value;
				// Both grids get the new visibility through SetVisibleIfApplicable rather than a
				// direct IsVisible assignment, unlike the date and phone columns.
				_mainViewModel.RepairOrdersViewModel.PrimaryKeyColumn.SetVisibleIfApplicable(value);
				_mainViewModel.DueItemsViewModel.PrimaryKeyColumn.SetVisibleIfApplicable(value);
				RaisePropertyChanged();
			}
		}

		public bool ShowInvoiceColumn
		{
			get { return Config.ShowInvoiceColumn; }
			set
			{
				var actual = Config.Actual.ShowInvoiceColumn;
				if (!SetIsChanged(actual != value)) return;
				Config.Actual.ShowInvoiceColumn = value;
				// Only the repair-order grid has an invoice column to update.
				_mainViewModel.RepairOrdersViewModel.InvoiceNumberColumn.SetVisibleIfApplicable(value);
				RaisePropertyChanged();
			}
		}

		public bool ShowEstimateColumn
		{
			get { return Config.ShowEstimateColumn; }
			set
			{
				var actual = Config.Actual.ShowEstimateColumn;
				if (!SetIsChanged(actual != value)) return;
				Config.Actual.ShowEstimateColumn = value;
				_mainViewModel.RepairOrdersViewModel.EstimateNumberColumn.SetVisibleIfApplicable(value);
				RaisePropertyChanged();
			}
		}

		public bool ShowStatusColumn
		{
			get { return Config.ShowStatusColumn; }
			set
			{
				var actual = Config.Actual.ShowStatusColumn;
				if (!SetIsChanged(actual != value)) return;
				Config.Actual.ShowStatusColumn = value;
				_mainViewModel.RepairOrdersViewModel.StatusColumn.SetVisibleIfApplicable(value);
				RaisePropertyChanged();
			}
		}

		public bool ShowDateColumn
		{
			get { return Config.ShowDateColumn; }
			set
			{
				var actual = Config.Actual.ShowDateColumn;
				if (!SetIsChanged(actual != value)) return;
				Config.Actual.ShowDateColumn = value;
				// Date column visibility is assigned directly on both grids.
				_mainViewModel.RepairOrdersViewModel.DateColumn.IsVisible = value;
				_mainViewModel.DueItemsViewModel.DateColumn.IsVisible = value;
				RaisePropertyChanged();
			}
		}

		public bool LastNameFirst
		{
			get { return Config.LastNameFirst; }
			set
			{
				var actual = Config.Actual.LastNameFirst;
				if (!SetIsChanged(actual != value)) return;
				Config.Actual.LastNameFirst = value;
				// Name formatting changes no column, so both grids refresh their item view-models
				// to show the new setting.
				_mainViewModel.RepairOrdersViewModel.RefreshItemViewModels();
				_mainViewModel.DueItemsViewModel.RefreshItemViewModels();
				RaisePropertyChanged();
			}
		}

		public bool AllNameComponents
		{
			get { return Config.AllNameComponents; }
			set
			{
				var actual = Config.Actual.AllNameComponents;
				if (!SetIsChanged(actual != value)) return;
				Config.Actual.AllNameComponents = value;
				_mainViewModel.RepairOrdersViewModel.RefreshItemViewModels();
				_mainViewModel.DueItemsViewModel.RefreshItemViewModels();
				RaisePropertyChanged();
			}
		}

		public bool TitleCaseCustomers
		{
			get { return Config.TitleCaseCustomers; }
			set
			{
				var actual = Config.Actual.TitleCaseCustomers;
				if (!SetIsChanged(actual != value)) return;
				Config.Actual.TitleCaseCustomers = value;
				_mainViewModel.RepairOrdersViewModel.RefreshItemViewModels();
				_mainViewModel.DueItemsViewModel.RefreshItemViewModels();
				RaisePropertyChanged();
			}
		}

		public int PhoneColumnWidth
		{
			get { return Config.PhoneColumnWidth; }
			set
			{
				var actual = Config.Actual.PhoneColumnWidth;
				if (!SetIsChanged(actual != value)) return;
				Config.Actual.PhoneColumnWidth = value;
				// The new width is pushed to the phone column of both grids.
				_mainViewModel.RepairOrdersViewModel.PhoneColumn.Width = value;
				_mainViewModel.DueItemsViewModel.PhoneColumn.Width = value;
				RaisePropertyChanged();
			}
		}

		public bool ShowPhoneColumn
		{
			get { return Config.ShowPhoneColumn; }
			set
			{
				var actual = Config.Actual.ShowPhoneColumn;
				if (!SetIsChanged(actual != value)) return;
				Config.Actual.ShowPhoneColumn = value;
				_mainViewModel.RepairOrdersViewModel.PhoneColumn.IsVisible = value;
				_mainViewModel.DueItemsViewModel.PhoneColumn.IsVisible = value;
				RaisePropertyChanged();
			}
		}

		public bool ShowPhoneNumbers
		{
			get { return Config.ShowPhoneNumbers; }
			set
			{
				var actual = Config.Actual.ShowPhoneNumbers;
				if (!SetIsChanged(actual != value)) return;
				Config.Actual.ShowPhoneNumbers = value;
				// Both grids refresh only their phone-related properties instead of rebuilding
				// item view-models.
				_mainViewModel.RepairOrdersViewModel.RefreshPhoneProperties();
				_mainViewModel.DueItemsViewModel.RefreshPhoneProperties();
				RaisePropertyChanged();
			}
		}

		public PhoneLinkMode PhoneLinkMode
		{
			get { return Config.PhoneLinkMode; }
			set
			{
				var actual = Config.Actual.PhoneLinkMode;
				if (!SetIsChanged(actual != value)) return;
				Config.Actual.PhoneLinkMode = value;
				_mainViewModel.RepairOrdersViewModel.RefreshPhoneProperties();
				_mainViewModel.DueItemsViewModel.RefreshPhoneProperties();
				RaisePropertyChanged();
			}
		}

		public bool TitleCaseVehicles
		{
			get { return Config.TitleCaseVehicles; }
			set
			{
				var actual = Config.Actual.TitleCaseVehicles;
				if (!SetIsChanged(actual != value)) return;
				Config.Actual.TitleCaseVehicles = value;
				_mainViewModel.RepairOrdersViewModel.RefreshItemViewModels();
				_mainViewModel.DueItemsViewModel.RefreshItemViewModels();
				RaisePropertyChanged();
			}
		}

		public bool ShowActionsColumn
		{
			get { return Config.ShowActionsColumn; }
			set
			{
				var actual = Config.Actual.ShowActionsColumn;
				if (!SetIsChanged(actual != value)) return;
				Config.Actual.ShowActionsColumn = value;
				// Only the repair-order grid is touched: its actions column visibility changes and
				// its items are refreshed.
				_mainViewModel.RepairOrdersViewModel.ActionsColumn.IsVisible = value;
				_mainViewModel.RepairOrdersViewModel.RefreshItemViewModels();
				RaisePropertyChanged();
			}
		}
		#endregion

		#region Refresh
		public bool AutoRefreshEnabled
		{
			get { return Config.AutoRefreshEnabled; }
			set
			{
				var actual = Config.Actual.AutoRefreshEnabled;
				if (!SetIsChanged(actual != value)) return;
				Config.Actual.AutoRefreshEnabled = value;
				// Notification is raised before the shared timer named by
				// MainViewModel.AutoRefreshTimerId is started or stopped.
				RaisePropertyChanged();
				if (value) _timerService.StartTimer(_mainViewModel.AutoRefreshTimerId);
				else _timerService.StopTimer(_mainViewModel.AutoRefreshTimerId);
			}
		}

		public int AutoRefreshInterval
		{
			get { return Config.AutoRefreshInterval; }
			set
			{
				// Values outside AutoRefreshUtility's bounds are dropped silently: nothing is
				// stored, flagged or notified.
				if (value < AutoRefreshUtility.MinValue || value > AutoRefreshUtility.MaxValue) return;
				var actual = Config.Actual.AutoRefreshInterval;
				if (!SetIsChanged(actual != value)) return;
				Config.Actual.AutoRefreshInterval = value;
				RaisePropertyChanged();
				// The interval is read back from Config and multiplied by 1000 for the timer, so a
				// setting of 30 becomes 30000.
				_timerService.SetInterval(
					_mainViewModel.AutoRefreshTimerId,
					Config.AutoRefreshInterval * 1000,
					immediate: false);
			}
		}
		#endregion

		#region Miscellaneous
		/// <summary>
		/// Built once per process from ThemeManager.AppThemes, wrapped in SettingsColor and sorted
		/// by display name.
		/// </summary>
		private static readonly IReadOnlyCollection<SettingsColor> _themes =
			new List<SettingsColor>(
				ThemeManager.AppThemes.Select(t => new SettingsColor(t)).OrderBy(c => c.DisplayName));

		private static readonly IReadOnlyCollection<SettingsColor> _accents =
			new List<SettingsColor>(
				ThemeManager.Accents.Select(t => new SettingsColor(t)).OrderBy(c => c.DisplayName));

		public SettingsColor SelectedTheme
		{
			get
			{
				// Falls back to the default theme when the stored name matches no entry; Single
				// throws if the default name is absent as well, and SingleOrDefault throws if two
				// entries share a name.
				return
					Themes.SingleOrDefault(t => t.InternalName == Config.ThemeBase) ??
					Themes.Single(t => t.InternalName == VelsaVel.Config.DefaultConfig.ThemeBase);
			}
			set
			{
				// A null selection is ignored.
				if (value == null) return;
				if (!SetIsChanged(Config.Actual.ThemeBase != value.InternalName)) return;
				// The theme is applied before its name is stored, so the look changes at once
				// while Save later writes the name to disk.
				value.Apply();
				Config.Actual.ThemeBase = value.InternalName;
				RaisePropertyChanged();
			}
		}

		public SettingsColor SelectedAccent
		{
			get
			{
				return
					Accents.SingleOrDefault(t => t.InternalName == Config.ThemeAccent) ??
					Accents.Single(t => t.InternalName == VelsaVel.Config.DefaultConfig.ThemeAccent);
			}
			set
			{
				if (value == null) return;
				if (!SetIsChanged(Config.Actual.ThemeAccent != value.InternalName)) return;
				value.Apply();
				Config.Actual.ThemeAccent = value.InternalName;
				RaisePropertyChanged();
			}
		}

		public bool CheckForUpdatesOnStartup
		{
			// Bound as CheckForUpdatesOnStartup but backed by the CheckForUpdates config value.
			get { return Config.CheckForUpdates; }
			set
			{
				var actual = Config.Actual.CheckForUpdates;
				if (!SetIsChanged(actual != value)) return;
				Config.Actual.CheckForUpdates = value;
				RaisePropertyChanged();
			}
		}
		#endregion
		#endregion

		#region Wrapped email templates
		public string TemplateEmailROSubject
		{
			// A blank stored template falls back to the resource text, so the editor always shows
			// a subject.
			get { return !String.IsNullOrWhiteSpace(Config.EmailROSubjectTemplate) ? Config.EmailROSubjectTemplate : Resources.Email_RO_Subject; }
			set
			{
				// Blank text, or text equal to the resource default ignoring case, is stored as
				// null; typing the default subject in capitals therefore clears the custom
				// template instead of saving a copy.
				if (String.IsNullOrWhiteSpace(value) ||
					String.Equals(value, Resources.Email_RO_Subject, StringComparison.CurrentCultureIgnoreCase))
					value = null;
				// The comparison uses the normalised value, so re-entering the default when no
				// template is stored flags no change.
				if (!SetIsChanged(Config.EmailROSubjectTemplate != value)) return;
				Config.Actual.EmailROSubjectTemplate = value;
				RaisePropertyChanged();
			}
		}

		public string TemplateEmailROBody
		{
			// Same fallback as the subject: no stored body shows the resource body.
			get { return !String.IsNullOrWhiteSpace(Config.EmailROBodyTemplate) ? Config.EmailROBodyTemplate : Resources.Email_RO_Body; }
			set
			{
				if (String.IsNullOrWhiteSpace(value) ||
					String.Equals(value, Resources.Email_RO_Body, StringComparison.CurrentCultureIgnoreCase))
					value = null;
				if (!SetIsChanged(Config.EmailROBodyTemplate != value)) return;
				Config.Actual.EmailROBodyTemplate = value;
				RaisePropertyChanged();
			}
		}

		/// <summary>
		/// True only while the current data source exposes due items; SaveInnerAsync re-raises it
		/// after the data service is rebuilt.
		/// </summary>
		public bool ShowTemplateEmailDI { get { return DataService.DataSource.DueItems != null; } }

		public string TemplateEmailDISubject
		{
			// Due-item templates follow the same null-means-default rule as the repair-order ones.
			get { return !String.IsNullOrWhiteSpace(Config.EmailDISubjectTemplate) ? Config.EmailDISubjectTemplate : Resources.Email_DI_Subject; }
			set
			{
				if (String.IsNullOrWhiteSpace(value) ||
					String.Equals(value, Resources.Email_DI_Subject, StringComparison.CurrentCultureIgnoreCase))
					value = null;
				if (!SetIsChanged(Config.EmailDISubjectTemplate != value)) return;
				Config.Actual.EmailDISubjectTemplate = value;
				RaisePropertyChanged();
			}
		}

		public string TemplateEmailDIBody
		{
			get { return !String.IsNullOrWhiteSpace(Config.EmailDIBodyTemplate) ? Config.EmailDIBodyTemplate : Resources.Email_DI_Body; }
			set
			{
				if (String.IsNullOrWhiteSpace(value) ||
					String.Equals(value, Resources.Email_DI_Body, StringComparison.CurrentCultureIgnoreCase))
					value = null;
				if (!SetIsChanged(Config.EmailDIBodyTemplate != value)) return;
				Config.Actual.EmailDIBodyTemplate = value;
				RaisePropertyChanged();
			}
		}
		#endregion

		#region Data for databinding
		/// <summary>
		/// Each instance gets its own observable copy of the shared sorted list.
		/// </summary>
		public ObservableCollection<SettingsColor> Themes { get; } =
			new ObservableCollection<SettingsColor>(_themes);
		public ObservableCollection<SettingsColor> Accents { get; } =
			new ObservableCollection<SettingsColor>(_accents);
		/// <summary>
		/// Version text is fixed when the view-model is built.
		/// </summary>
		public string VersionInfo { get; } = "VelsaVel " + VelsaVelApplication.CurrentVersion;
		#endregion
	}
}
