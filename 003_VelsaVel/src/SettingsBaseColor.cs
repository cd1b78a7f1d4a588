/*
 * Maps user-supplied base colour names onto ControlzEx's light and dark base colours. It also
 * exposes exactly two fixed choices, each with a display name and a sample brush. NormalizeName
 * accepts aliases case-insensitively and falls back to light, and Apply switches the running
 * application's base colour.
 */
using ControlzEx.Theming;

using Meldanor.Utility;

using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace VelsaVel;

public class SettingsBaseColor
{
    /// <summary>
    /// Both alias sets ignore case, so "WHITE" and "white" match alike.
    /// </summary>
    private static readonly HashSet<string> _knownLightNames = new[] { "Light", "BaseLight", "White" }.ToHashSet(System.StringComparer.OrdinalIgnoreCase);

    private static readonly HashSet<string> _knownDarkNames = new[] { "Dark", "BaseDark", "Black" }.ToHashSet(System.StringComparer.OrdinalIgnoreCase);

    public static string NormalizeName(string? name)
    {
        if (string.IsNullOrWhiteSpace(name)) return ThemeManager.BaseColorLight;

        // Light is tested first, and anything matching neither set, such as "Blue", falls through
        // to light. "BaseDark" returns the dark base.
        if (ThemeManager.BaseColorLight.EqualsOrdinalCI(name) || _knownLightNames.Contains(name)) return ThemeManager.BaseColorLight;
        if (ThemeManager.BaseColorDark.EqualsOrdinalCI(name) || _knownDarkNames.Contains(name)) return ThemeManager.BaseColorDark;

        return ThemeManager.BaseColorLight;
    }

    public static SettingsBaseColor Light { get; } = new(
       ThemeManager.BaseColorLight,
       "Light",
       Brushes.White
    );

    public static SettingsBaseColor Dark { get; } = new(
       ThemeManager.BaseColorDark,
       "Dark",
       Brushes.Black
    );

    /// <summary>
    /// Declared after Light and Dark so both are already initialized; moving it above them would
    /// fill the list with nulls.
    /// </summary>
    public static IReadOnlyList<SettingsBaseColor> AsList { get; } = [Light, Dark];


    /// <summary>
    /// Private, so Light and Dark are the only instances.
    /// </summary>
    private SettingsBaseColor(string internalName, string displayName, Brush colorBrush)
    {
        InternalName = internalName ?? throw new System.ArgumentNullException(nameof(internalName));
        DisplayName = displayName ?? throw new System.ArgumentNullException(nameof(displayName));
        ColorBrush = colorBrush ?? throw new System.ArgumentNullException(nameof(colorBrush));
    }


    public string InternalName { get; }

    public string DisplayName { get; }

    public Brush ColorBrush { get; }


    public void Apply(ThemeManager themeManager, Application app)
    {
        if (themeManager is null) throw new System.ArgumentNullException(nameof(themeManager));
        if (app is null) throw new System.ArgumentNullException(nameof(app));

        // The change targets Application.Current; the app argument is only null-checked.
        themeManager.ChangeThemeBaseColor(Application.Current, InternalName);
    }
}
