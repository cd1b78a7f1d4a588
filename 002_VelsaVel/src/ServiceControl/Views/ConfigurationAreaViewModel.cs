/*
 * Edits the service's configuration file. The constructor asks the service control for the service
 * state and stores either that service's configuration file or an error message shown as the file
 * status. Each item in ConfigurationItems gets its own EffectiveConfig and data session. Every
 * change to the collection sends a sorted name list to the main view model. LoadFileAsync replaces
 * the items with those read from a file. SaveImplAsync writes only configurations that pass
 * validation, and only after checking that names are unique ignoring case and copying any existing
 * file to a backup. Busy indication nests through Increment/DecrementBusyDepth and is suspended
 * while error dialogs are shown.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Security;
using System.Threading.Tasks;

using CommunityToolkit.Mvvm.Input;

using VelsaVel.Config;
using VelsaVel.Data.SqlServer;
using VelsaVel.Services;
using VelsaVel.Services.ErrorLogging;
using VelsaVel.Services.ServiceControl;
using VelsaVel.Views;

using Meldanor.Utility;

namespace VelsaVel.ServiceControl.Views;

public partial class ConfigurationAreaViewModel: MasterBusyViewModel
{
	/// <summary>
	/// Title of the dialog shown when configuration names clash on save.
	/// </summary>
	private const string             DIALOG_TITLE = "DALREVO Connector Configuration";

	private readonly IServiceControlMainViewModel                      main                            ;
	private readonly IWindowsServiceControl                            serviceControl                  ;
	private readonly MahApps.Metro.Controls.Dialogs.IDialogCoordinator dialogService                   ;
	private readonly Data.SqlServer.ISqlServerUtilityService            sqlServerUtility                ;
	private readonly ISqlServerTester                                  sqlServerTester                 ;
	private readonly IErrorLoggerService                               errorLogger                     ;
	private readonly VelsaVel.Data.IDataService                   dataService                     ;
	private readonly IConfigurationImporterService                     configurationImporter           ;
	/// <summary>
	/// Null when the service cannot be configured or its file location is unknown; Loaded uses this
	/// to decide whether saving is allowed at all.
	/// </summary>
	private readonly FileInfo                                          windowsServiceConfigurationFile ;

		  /// <summary>
		  /// Counter for numbering new blank configurations; only changed through
		  /// Interlocked.Increment.
		  /// </summary>
		  int						configurationNameSeed			;
		  bool						configurationAreaEnabled		;
		  string					configurationFileName			;
		  string					serviceName						;
		  string					configurationLoadStatus			;
		  string					configurationFileStatus			;
		  string					saveStatus						;
		  bool						saveEnabled						;
		  bool						isLoaded						;
	
	public ConfigurationAreaViewModel(
            IServiceControlMainViewModel main,
            MahApps.Metro.Controls.Dialogs.IDialogCoordinator dialogService,
            IWindowsServiceControl serviceControl,
            Data.SqlServer.ISqlServerUtilityService sqlServerUtility,
            ISqlServerTester sqlServerTester,
            IErrorLoggerService errorLogger,
            VelsaVel.Data.IDataService dataService,
            IConfigurationImporterService configurationImporter)
		: this(default(Private))
	{
		this.main               = main               ?? throw new ArgumentNullException(nameof(main             ));
		this.dialogService      = dialogService      ?? throw new ArgumentNullException(nameof(dialogService    ));
		this.serviceControl     = serviceControl     ?? throw new ArgumentNullException(nameof(serviceControl   ));
		this.sqlServerUtility   = sqlServerUtility   ?? throw new ArgumentNullException(nameof(sqlServerUtility  ));
		this.sqlServerTester    = sqlServerTester    ?? throw new ArgumentNullException(nameof(sqlServerTester   ));
		this.errorLogger        = errorLogger        ?? throw new ArgumentNullException(nameof(errorLogger       ));
		this.dataService        = dataService        ?? throw new ArgumentNullException(nameof(dataService       ));
		this.configurationImporter = configurationImporter ?? throw new ArgumentNullException(nameof(configurationImporter));

		// Subscribed before any item is added, so every add, remove or clear refreshes the main
		// view model's filter list.
		ConfigurationItems.CollectionChanged += ConfigurationItems_CollectionChanged;

		OneOf<FileInfo, string> result = GetWindowsServiceConfigurationFilePathOrErrorMessage(serviceControl);

		// T0 holds the file; otherwise the string is the reason configuration is impossible, and
		// it becomes the initial file status.
		if(result.TryPickT0(out FileInfo svcConfigFile, out string svcConfigFileError))
		{
			this.windowsServiceConfigurationFile = svcConfigFile;
			this.configurationFileStatus         = String.Empty;
		}
		else
		{
			this.windowsServiceConfigurationFile = null;
			this.configurationFileStatus         = svcConfigFileError;
		}
	}

	public bool WindowsServiceConfigFileExists
	{
		get
		{
			try
			{
				// A null file means false; FileInfo caches its state, so this reflects the last
				// time the object read the file system.
				return this.windowsServiceConfigurationFile?.Exists ?? false;
			}
			catch(Exception ex) when(ex is IOException || ex is UnauthorizedAccessException || ex is SecurityException)
			{
				// Access errors while checking are reported as "does not exist".
				return false;
			}
		}
	}

	private void ConfigurationItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
	{
		// Names are sorted with the default string ordering and duplicates are kept, one entry per
		// item.
		IEnumerable<string> namesAscOrd =
			from item in this.ConfigurationItems
			orderby item.ConfigurationName
			select item.ConfigurationName;

		List<string> namesList = namesAscOrd.ToList();

		this.main.SetConfigurationNamesFilterList(namesList);
	}

	private static OneOf<FileInfo, string> GetWindowsServiceConfigurationFilePathOrErrorMessage(IWindowsServiceControl svcCtrl)
	{
		WindowsServiceState svcState = svcCtrl.GetCurrentServiceStatus();

		// A service that cannot be configured takes precedence over a missing file location, so
		// the user sees the service's own reason.
		if(!svcState.CanConfigure)
		{
			String reason = svcState.GetCannotConfigureReason();

			return "The DALREVO Connector Service ({0}) cannot be saved because {1}.".Fmt(svcState.ServiceName, reason);
		}
		else if(svcState.ServiceConfigurationFile == null)
		{
			String reason = "the configuration file's location could not be determined";

			return "The DALREVO Connector Service ({0}) cannot be configured because {1}.".Fmt(svcState.ServiceName, reason);
		}
		else
		{
			// The FileInfo converts implicitly to the first case of the OneOf.
			return svcState.ServiceConfigurationFile;
		}
	}

	private async Task LoadConfigurationFileNameAsync()
	{
		this.IncrementBusyDepth("Loading configuration file...");

		this.ConfigurationLoadStatus = "Loading configuration...";

		try
		{
			// Reads the path Loaded placed in ConfigurationFileName; an empty path and a path to a
			// missing file get different messages.
			String configFileName = this.ConfigurationFileName;
			if(FileInfo2.TryGetExtantFile(configFileName, out FileInfo? fileInfo, out String? errorMsg))
			{
				await this.LoadFileAsync(fileInfo).ContinueOnCapturedContext();
			}
			else
			{
				if(configFileName.IsSet())
				{
					this.ConfigurationLoadStatus = $@"Error: The specified file does not exist: ""{this.ConfigurationFileName}"".";
				}
				else
				{
					this.ConfigurationLoadStatus = $"Error: No configuration file path specified.";
				}
			}
		}
		finally
		{
			this.DecrementBusyDepth();
		}
	}

	private ConfigurationItemViewModel AddConfigurationItem(ActualConfig actualConfig)
	{
		EffectiveConfig effectiveConfig = new EffectiveConfig( actualConfig );

		// The session label embeds the configuration name, e.g. ConfigurationItem "New
		// configuration 1".
		DataSession dataSession = this.dataService.CreateDataSession( "ConfigurationItem \"" + actualConfig.ConfigurationName + "\"", effectiveConfig );

		var cfgItemVM = new ConfigurationItemViewModel(
			parent          : this,
			sqlServerUtility: this.sqlServerUtility,
			sqlServerTester : this.sqlServerTester,
			session         : dataSession,
			effectiveConfig : effectiveConfig,
			errorLogger     : this.errorLogger
		);
		cfgItemVM.ConfigurationName = actualConfig.ConfigurationName;

		// Adding raises CollectionChanged, which refreshes the main view model's name list.
		this.ConfigurationItems.Add( cfgItemVM );

		return cfgItemVM;
	}

	private async Task SaveImplAsync(FileInfo jsonFile)
	{
		// Every item is converted, including invalid ones, so the counts below can compare totals.
		IReadOnlyList<ServiceActualConfig> serviceConfigs = this.ConfigurationItems.Select(i => i.ToServiceActualConfig()).ToList();

		// Set aside all invalid configs
		IReadOnlyList<ServiceActualConfig> validServiceConfigs = serviceConfigs.Where(ac => ac.Validate().Count == 0).ToList();

		{
			// Uniqueness is checked among valid configurations only, and case is ignored: "Main"
			// and "MAIN" clash, but an invalid item sharing a name does not block the save.
			var configNameGroups =
				from ac in validServiceConfigs
				let cn = ac.ConfigurationName.ToUpperInvariant()
				group ac by cn into grp
				where grp.Count() > 1
				select grp;

			// On a clash the dialog is shown, the status repeats it, and nothing is written.
			if(configNameGroups.ToList().Count > 0)
			{
				String dialogMessage = "Cannot save configuration: Configuration names must all be unique.";

				await this.dialogService.ShowMessageAsync(this, ConfigurationAreaViewModel.DIALOG_TITLE, dialogMessage).ContinueOnCapturedContext();

				this.ConfigurationFileStatus = dialogMessage;
				return;
			}
		}

		try
		{
			String? backUpFileName = null;

			String fileSaveSuccessDialogMessage = String.Empty;

			if( jsonFile.Exists )
			{
				// The existing file is copied to the name returned by PathUtility before it is
				// overwritten, and that name is added to the success status.
				backUpFileName = PathUtility.GetUnusedFileName( jsonFile.FullName );

				File.Copy( jsonFile.FullName, backUpFileName, overwrite: true );

				fileSaveSuccessDialogMessage = "\r\nBackup copy of previous configuration file saved to \"" + backUpFileName + "\".";
			}

			// Only valid configurations reach the file; invalid ones exist only in the open
			// editor.
			await ServiceConfigUtility.SaveServiceActualConfigsAsync( jsonFile.FullName, validServiceConfigs ).ContinueOnCapturedContext();

			if( serviceConfigs.Count == validServiceConfigs.Count )
			{
				this.ConfigurationFileStatus = "All configurations saved." + fileSaveSuccessDialogMessage;
			}
			else
			{
				// Example: 5 items with 3 valid gives "Only 3 valid configurations were saved" and
				// "2 invalid configurations were not saved".
				Int32 saveCount    = validServiceConfigs.Count;
				Int32 discardCount = serviceConfigs.Count - saveCount;

				this.ConfigurationFileStatus = "Warning: Only {0} valid configurations were saved.\r\n{1} invalid configurations were not saved and will be lost if this program is closed without saving them as valid configurations.".Fmt( saveCount, discardCount ) + fileSaveSuccessDialogMessage;
			}
		}
		catch(Exception loadEx)
		{
			// Any exception from the backup copy or the write ends here; the status gets the short
			// message and the dialog the full WriteTo text.
			this.ConfigurationFileStatus = "Error while saving configuration:\r\n" + loadEx.Message;

			// Busy indication is paused while the dialog is open, and it is resumed in the finally
			// block even if the dialog call throws.
			this.SuspendBusyIndication();
			try
			{
				await this.dialogService.ShowMessageAsync(this, "DALREVO Connector Service Configuration", "Error while saving configuration:\r\n" + loadEx.WriteTo()).ContinueOnCapturedContext();
			}
			finally
			{
				this.ResumeBusyIndication();
			}
		}
	}

	private void OnJsonError(String message, Exception? ex) {}

	public async Task LoadFileAsync( FileInfo fileName )
	{
		// Callers must pass a file; the existence check happens earlier in
		// LoadConfigurationFileNameAsync.
		if(fileName is null) throw new ArgumentNullException(nameof(fileName));

		this.IncrementBusyDepth("Loading configuration file...");
		try
		{
			// Saving stays disabled while the list is being replaced and is turned on again only
			// after a successful load.
			this.SaveEnabled           = false;
			this.ConfigurationFileName = fileName.FullName;

			// Clearing raises CollectionChanged, so the name filter empties before the reloaded
			// items arrive.
			this.ConfigurationItems.Clear();

			IReadOnlyList<ServiceActualConfig> serviceActualConfigs = await ServiceConfigUtility.LoadServiceActualConfigsAsync( fileName.FullName, this.OnJsonError ).ContinueOnCapturedContext();

			// Items are added in case-insensitive ordinal order of name, each Add refreshing the
			// filter list.
			foreach( ServiceActualConfig svcConfig in serviceActualConfigs.OrderBy( cfg => cfg.ConfigurationName, StringComparer.OrdinalIgnoreCase ) )
			{
				ActualConfig actConfig = svcConfig.ToActualConfig();

				this.AddConfigurationItem( actConfig );
			}

			// Small files are shown fully expanded: 3 configurations are all opened, 4 all stay
			// collapsed.
			if( serviceActualConfigs.Count <= 3 )
			{
				foreach( ConfigurationItemViewModel item in this.ConfigurationItems )
				{
					item.IsExpanded = true;
				}
			}

			this.ConfigurationLoadStatus = "Loaded configuration file OK.";

			this.SaveEnabled = true;

		}
		catch( Exception loadEx )
		{
			// On failure SaveEnabled stays false and any items added before the error remain in
			// the list.
			this.SuspendBusyIndication();
			await this.dialogService.ShowMessageAsync(this, "DALREVO Connector Service Configuration", "Error while loading configuration:\r\n" + loadEx.WriteTo()).ContinueOnCapturedContext();
			this.ResumeBusyIndication();
		}
		finally
		{
			this.DecrementBusyDepth();
		}
	}

	public ObservableCollection2<ConfigurationItemViewModel> ConfigurationItems { get; } = new ObservableCollection2<ConfigurationItemViewModel>();

	/// <summary>
	/// The Private argument only selects this overload; the public constructor chains here first,
	/// so the commands exist before its body runs.
	/// </summary>
	private ConfigurationAreaViewModel(Private privateCtor)
	{
		// Every command wraps a parameterless handler from the partial class.
		this.LoadedCommand                       = new RelayCommand(this.Loaded);
		this.ClosingCommand                      = new RelayCommand(this.Closing);
		this.AddNewEmptyConfigurationItemCommand = new RelayCommand(this.AddNewEmptyConfigurationItem);
		this.SaveCommand                         = new RelayCommand(this.Save);
		this.ImportFromVelsaVelUserCommand       = new RelayCommand(this.ImportFromVelsaVelUser);
		this.ImportFromVelsaVelServiceLegacyAppConfigCommand = new RelayCommand(this.ImportFromVelsaVelServiceLegacyAppConfig);
	}

    /// <summary>
    /// Each bindable property below stores its value through base.Set.
    /// </summary>
    public bool ConfigurationAreaEnabled
	{
		get => this.configurationAreaEnabled;
        set => base.Set( ref this.configurationAreaEnabled, value );
	}

	public String ConfigurationFileName
	{
		get => this.configurationFileName;
        set => base.Set( ref this.configurationFileName, value );
	}

	public String ServiceName
	{
		get => this.serviceName;
        set => base.Set( ref this.serviceName, value );
	}

	public String ConfigurationLoadStatus
	{
		get => this.configurationLoadStatus;
        set => base.Set( ref this.configurationLoadStatus, value );
	}

	public String ConfigurationFileStatus
	{
		get => this.configurationFileStatus;
        set => base.Set( ref this.configurationFileStatus, value );
	}

	public String? SaveStatus
	{
		get => this.saveStatus;
        set => base.Set( ref this.saveStatus, value );
	}

	/// <summary>
	/// Save checks this flag; Loaded and LoadFileAsync set it.
	/// </summary>
	public Boolean SaveEnabled
	{
		get => this.saveEnabled;
        set => base.Set(ref this.saveEnabled, value);
	}
}
