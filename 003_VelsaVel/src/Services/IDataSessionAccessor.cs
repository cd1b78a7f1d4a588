namespace VelsaVel.Services;

/// <summary>
/// The desktop app's two data sessions: the main window's grid reads <see cref="Main"/>, and the
/// settings flyout tests and looks up through <see cref="SettingsFlyout"/>.
/// </summary>
public interface IDataSessionAccessor
{
    DataSession Main { get; }

    DataSession SettingsFlyout { get; }
}
