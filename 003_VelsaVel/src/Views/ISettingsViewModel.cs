/*
 * Settings view model contract: raises change notifications, exposes a target system and data
 * service, and reports property or database changes.
 */
namespace VelsaVel.Views
{
	public interface ISettingsViewModel : System.ComponentModel.INotifyPropertyChanged
	{
		SettingsTargetSystem SelectedTargetSystem { get; set; }
		Data.IDataService DataService { get; }

		bool SetIsChanged(bool propertyValueWasChanged);
		bool SetDatabaseIsChanged(bool databasePropertyValueWasChanged);

		BusyViewModel AsBusyViewModel { get; }
	}
}
