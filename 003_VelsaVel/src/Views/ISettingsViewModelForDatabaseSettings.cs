using VelsaVel.Config;

namespace VelsaVel.Views
{
    /// <summary>
    /// What <see cref="DatabaseSettingsViewModel"/> drives on the settings view model that holds it.
    /// </summary>
    public interface ISettingsViewModelForDatabaseSettings
    {
        bool IsChanged { get; set; }

        bool SetIsChanged(bool propertyValueWasChanged);

        void SetStatus(SettingsViewModelStatus newStatus);

        Task SetStatus_SavedDatabaseSettingsLoaded_to_ShopsLoaded_to_StatusValuesLoaded_Async();

        void ApplyDataSourceDefaultConfiguration(DataSourceDefaultConfig source, bool keepCurrentIfType);
    }
}
