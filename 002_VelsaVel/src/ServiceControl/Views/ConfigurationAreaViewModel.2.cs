/*
 * Runs the configuration area's commands. On the first Loaded it shows the service's configuration
 * file path, then loads that file or, if there is none, adds one blank configuration. Add and
 * import commands put new expanded items into the list. Save checks the path and the enabled flag,
 * then hands off to the shared save routine. Read errors during load are logged as non-serious and
 * still let the area become enabled.
 */
using System;
using System.IO;
using System.Security;
using System.Threading;

using CommunityToolkit.Mvvm.Input;

using VelsaVel.Config;

namespace VelsaVel.ServiceControl.Views;

partial class ConfigurationAreaViewModel
{
	public RelayCommand LoadedCommand { get; }

	private async void Loaded()
	{
		// Loaded can be raised more than once; isLoaded is set only at the end of this method, so
		// the first completed pass makes later calls return at once.
		if( this.isLoaded ) return;

		try
		{
			if( this.windowsServiceConfigurationFile != null )
			{
				this.ConfigurationFileName = this.windowsServiceConfigurationFile.FullName;

				// A missing file is not an error: the user starts from one blank item, which can
				// later be saved to that path.
				if( this.windowsServiceConfigurationFile.Exists )
				{
					this.ConfigurationLoadStatus = "Loading configuration...";

					await this.LoadConfigurationFileNameAsync().ContinueOnCapturedContext();
				}
				else
				{
					this.AddNewEmptyConfigurationItem();
				}
			}
			else
			{
				// With no service file resolved, a blank item still appears, but SaveEnabled ends
				// false below, so Save refuses to write.
				this.AddNewEmptyConfigurationItem();
			}
		}
		catch(Exception ex) when(ex is IOException || ex is UnauthorizedAccessException || ex is SecurityException)
		{
			String msg = "Unable to read configuration file: " + ex.Message;

			// Logged as non-serious; execution falls through so the area is still enabled.
			errorLogger.SaveException( isSerious: false, msg, ex, $"{nameof(ConfigurationAreaViewModel)}.{nameof(Loaded)}");
		}

		// Depends only on whether the constructor resolved a service configuration file.
		this.SaveEnabled = this.windowsServiceConfigurationFile != null;

		this.isLoaded = true;

		this.ConfigurationAreaEnabled = true;
	}

	public RelayCommand ClosingCommand { get; }

	private void Closing()
	{
	}

	public RelayCommand AddNewEmptyConfigurationItemCommand { get; }

	private void AddNewEmptyConfigurationItem()
	{
		// Interlocked.Increment returns the new value: the first call gives 1, so "New
		// configuration 1", then 2, and so on, so generated names don't repeat.
		var nameNum = Interlocked.Increment( ref this.configurationNameSeed );
		var actualConfig = new ActualConfig( useRegistry : false, configurationName : $"New configuration {nameNum}" );

		var item = AddConfigurationItem( actualConfig );

		item.IsExpanded = true;
	}

	public RelayCommand ImportFromVelsaVelUserCommand { get; }

	private void ImportFromVelsaVelUser() => this.AddImportedConfiguration( this.configurationImporter.ImportFromVelsaVelDesktop() );

	public RelayCommand ImportFromVelsaVelServiceLegacyAppConfigCommand { get; }

	private void ImportFromVelsaVelServiceLegacyAppConfig() => this.AddImportedConfiguration( this.configurationImporter.ImportFromVelsaVelServiceXml() );

	/// <summary>
	/// The import's message shows either way; an imported configuration joins the list as a new,
	/// expanded item, to be saved with the others.
	/// </summary>
	private void AddImportedConfiguration( ActualConfigWithLoadMessage imported )
	{
		// The importer's message is shown even when no configuration came back.
		this.ConfigurationLoadStatus = imported.Message;

		if( imported.Config != null )
		{
			this.AddConfigurationItem( imported.Config ).IsExpanded = true;
		}
	}

	public RelayCommand SaveCommand { get; }

	private async void Save()
	{
		// Busy depth is raised once and always lowered in the finally block, including on the
		// early returns below.
		this.IncrementBusyDepth("Saving configuration...");
		this.ConfigurationFileStatus = "Saving configuration...";

		try
		{
			// Config file name
			if( !FileInfo3.TryCreate( this.ConfigurationFileName, out FileInfo? jsonFile ) )
			{
				// An unparsable path stops the save here, before the enabled flag is even checked.
				this.ConfigurationFileStatus = $@"Invalid file name or file path: ""{ConfigurationFileName}"".";
				return;
			}

			if( !this.SaveEnabled )
			{
				this.ConfigurationFileStatus = $@"Could not save configuration: Saving configuration is disabled.";
				return;
			}

			// SaveImplAsync does the uniqueness check, the backup and the write.
			await this.SaveImplAsync( jsonFile ).ContinueOnCapturedContext();
		}
		finally
		{
			this.DecrementBusyDepth();
		}
	}
}
