using System.ComponentModel;

using VelsaVel.Config;
using VelsaVel.Services.ErrorLogging;

namespace VelsaVel.Views
{
    /// <summary>
    /// A settings view model as its database-settings panels see it (the desktop's flyout, a
    /// service configuration item).
    /// </summary>
    public interface IFlatSettingsViewModel : ISettingsViewModelForDatabaseSettings, INotifyPropertyChanged
    {
        ISettingsViewModelForDatabaseSettings DatabaseSettings { get; }

        IErrorLoggerService ErrorLogger { get; }

        SettingsTargetSystem SelectedTargetSystem { get; set; }

        BusyViewModel AsBusyViewModel { get; }

        bool SetDatabaseIsChanged(bool databasePropertyValueWasChanged);

        void SetSelectedTargetSystemByUserFromAutoconfigureList(DataSourceDefaultConfig config);
    }
}
