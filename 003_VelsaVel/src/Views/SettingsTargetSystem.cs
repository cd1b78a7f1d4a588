/*
 * Pairs a target system with the text shown for it. ToString returns that text, so a control that
 * displays items by their string shows the name.
 */
namespace VelsaVel.Views
{
    /// <summary>
    /// An entry of the settings' target system list.
    /// </summary>
    public sealed class SettingsTargetSystem
    {
        public SettingsTargetSystem(TargetSystem targetSystem, string displayName)
        {
            TargetSystem = targetSystem;
            DisplayName = displayName ?? throw new ArgumentNullException(nameof(displayName));
        }

        public TargetSystem TargetSystem { get; }

        public string DisplayName { get; }

        public override string ToString() => DisplayName;
    }
}
