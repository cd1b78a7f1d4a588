namespace VelsaVel.Views
{
    /// <summary>
    /// Load steps of a settings view model; <see cref="BaseSettingsViewModel.SetStatus"/> holds the
    /// moves allowed between them.
    /// </summary>
    public enum SettingsViewModelStatus
    {
        New,
        Loading,
        Constructed,
        SavedDatabaseSettingsLoaded,
        ShopsLoading,
        ShopsLoaded,
        ShopMustBeSet,
        ShopsLoadError,
        StatusValuesLoading,
        StatusValuesLoaded,
        StatusValuesLoadError,
        DatabaseSettingsMutated,
    }
}
