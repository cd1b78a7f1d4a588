/*
 * Wraps one discovered configuration for a list in the settings view. It shows the configuration's
 * localized target-system name, and its command hands the configuration back to the settings view
 * model.
 */
using CommunityToolkit.Mvvm.Input;

using VelsaVel.Config;

namespace VelsaVel.Views
{
    /// <summary>
    /// One configuration that autodiscovery found; choosing it applies it to the settings.
    /// </summary>
    public sealed class SettingsAutoconfigure
    {
        public SettingsAutoconfigure(IFlatSettingsViewModel settings, DataSourceDefaultConfig config)
        {
            if (settings is null) throw new ArgumentNullException(nameof(settings));
            Config = config ?? throw new ArgumentNullException(nameof(config));
            // The command passes Config back unchanged, so the settings receive the exact object
            // that discovery produced.
            SelectCommand = new RelayCommand(() => settings.SetSelectedTargetSystemByUserFromAutoconfigureList(Config));
        }

        public DataSourceDefaultConfig Config { get; }

        public string DisplayName => Config.TargetSystem.GetLocalizedMessage();

        public RelayCommand SelectCommand { get; }
    }
}
