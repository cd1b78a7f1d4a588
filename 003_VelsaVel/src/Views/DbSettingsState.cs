namespace VelsaVel.Views
{
    /// <summary>
    /// How far the database parameters have got. Order matters: from <see cref="Invalid"/> on, a
    /// test may run.
    /// </summary>
    public enum DbSettingsState
    {
        NotConfigured,
        Invalid,
        Valid,
        TestFailed,
        Verified,
    }
}
