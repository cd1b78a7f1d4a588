using ControlzEx.Theming;

using System.Windows;
using System.Windows.Media;

namespace VelsaVel;

/// <summary>
/// Wraps one ControlzEx theme so it can be listed as a selectable accent color scheme.
/// </summary>
public class SettingsColor
{
    /// <summary>
    /// The <see cref="Brush"/> to be displayed in the colorpicker against the <see cref="DisplayName"/>.
    /// </summary>
    public Brush ColorBrush { get; }
    /// <summary>
    /// The display name given to the <see cref="Theme"/>'s <see cref="Theme.ColorScheme"/>.
    /// </summary>
    public string DisplayName { get; }

    /// <summary>
    /// The name of a <see cref="Theme.ColorScheme"/>.
    /// </summary>
    public string InternalName { get; }
#pragma warning disable CS0419 // Ambiguous reference in cref attribute
    /// <summary>
    /// Instantiates a new instance of the '<see cref="SettingsColor"/>' class, using this <paramref name="theme"/>'s
    /// <see cref="Theme.ColorScheme"/> and <see cref="Theme.ShowcaseBrush"/>
    /// property values.
    /// </summary>
    internal SettingsColor(Theme theme)
    {
        if (theme is null) throw new System.ArgumentNullException(nameof(theme));

        InternalName = theme.ColorScheme;
        // The scheme name doubles as the display text, so both names are always equal.
        DisplayName = theme.ColorScheme;
        ColorBrush = theme.ShowcaseBrush;
    }
#pragma warning restore CS0419 // Ambiguous reference in cref attribute


    public void Apply(ThemeManager themeManager, Application app)
    {
        if (themeManager is null) throw new System.ArgumentNullException(nameof(themeManager));
        if (app is null) throw new System.ArgumentNullException(nameof(app));

        // Like SettingsBaseColor.Apply, this changes Application.Current and only checks the app
        // argument for null.
        themeManager.ChangeThemeColorScheme(Application.Current, InternalName);
    }
}
