// Stand-in for ControlzEx.Theming.ThemeManager (ControlzEx is not served): lists the Light and Dark themes for each accent
// color scheme and applies one to an application by swapping its theme dictionary in Application.Resources.MergedDictionaries.
using System.Windows;
using System.Windows.Media;

namespace ControlzEx.Theming
{
    public class ThemeManager
    {
        public const string BaseColorLight = "Light";
        public const string BaseColorDark = "Dark";

        // Accent color schemes with their showcase colors.
        private static readonly (string Name, string Color)[] schemes =
        {
            ("Amber", "#F0A30A"), ("Blue", "#1585D5"), ("Brown", "#825A2C"), ("Cobalt", "#0050EF"),
            ("Crimson", "#A20025"), ("Cyan", "#1BA1E2"), ("Emerald", "#008A00"), ("Green", "#60A917"),
            ("Indigo", "#6A00FF"), ("Lime", "#A4C400"), ("Magenta", "#D80073"), ("Mauve", "#76608A"),
            ("Olive", "#6D8764"), ("Orange", "#FA6800"), ("Pink", "#F472D0"), ("Purple", "#6459DF"),
            ("Red", "#E51400"), ("Sienna", "#A0522D"), ("Steel", "#647687"), ("Taupe", "#87794E"),
            ("Teal", "#00ABA9"), ("Violet", "#AA00FF"), ("Yellow", "#FEDE06"),
        };

        private readonly List<Theme> themes;

        public static ThemeManager Current { get; } = new ThemeManager();

        private ThemeManager()
        {
            themes = new[] { BaseColorLight, BaseColorDark }
                .SelectMany(b => schemes.Select(s => new Theme(b, s.Name, (Color)ColorConverter.ConvertFromString(s.Color))))
                .ToList();
            ColorSchemes = schemes.Select(s => s.Name).ToList();
        }

        public IReadOnlyList<string> ColorSchemes { get; }

        public Theme? GetTheme(string baseColorScheme, string colorScheme)
        {
            return themes.FirstOrDefault(t => string.Equals(t.BaseColorScheme, baseColorScheme, StringComparison.OrdinalIgnoreCase)
                                              && string.Equals(t.ColorScheme, colorScheme, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Keeps the application's current color scheme (the first one if none is applied yet) and changes its base color.</summary>
        public Theme? ChangeThemeBaseColor(Application app, string baseColor)
        {
            var current = DetectTheme(app);
            return ChangeTheme(app, GetTheme(baseColor, current?.ColorScheme ?? ColorSchemes[0]));
        }

        /// <summary>Keeps the application's current base color (Light if none is applied yet) and changes its color scheme.</summary>
        public Theme? ChangeThemeColorScheme(Application app, string colorScheme)
        {
            var current = DetectTheme(app);
            return ChangeTheme(app, GetTheme(current?.BaseColorScheme ?? BaseColorLight, colorScheme));
        }

        private Theme? DetectTheme(Application app)
        {
            if (app is null) throw new ArgumentNullException(nameof(app));
            return themes.FirstOrDefault(t => app.Resources.MergedDictionaries.Contains(t.Resources));
        }

        // An unknown name gives null and leaves the applied theme as it is.
        private Theme? ChangeTheme(Application app, Theme? newTheme)
        {
            if (newTheme is null) return null;
            var merged = app.Resources.MergedDictionaries;
            var current = DetectTheme(app);
            if (current != null) merged.Remove(current.Resources);
            merged.Add(newTheme.Resources);
            return newTheme;
        }
    }
}
