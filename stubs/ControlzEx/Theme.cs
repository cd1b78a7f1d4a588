// Stand-in for ControlzEx.Theming.Theme (ControlzEx is not served): one base color (Light/Dark) with one accent color scheme,
// held as a resource dictionary that ThemeManager merges into the application's resources.
using System.Windows;
using System.Windows.Media;

namespace ControlzEx.Theming
{
    public class Theme
    {
        public Theme(string baseColorScheme, string colorScheme, Color accent)
        {
            BaseColorScheme = baseColorScheme;
            ColorScheme = colorScheme;
            var dark = baseColorScheme == ThemeManager.BaseColorDark;
            ShowcaseBrush = Frozen(new SolidColorBrush(accent));
            Resources = new ResourceDictionary
            {
                ["MahApps.Brushes.Accent"] = ShowcaseBrush,
                ["MahApps.Brushes.ThemeBackground"] = dark ? Brushes.Black : Brushes.White,
                ["MahApps.Brushes.ThemeForeground"] = dark ? Brushes.White : Brushes.Black,
            };
        }

        /// <summary>"Light.Blue" style name: base color, then color scheme.</summary>
        public string Name => BaseColorScheme + "." + ColorScheme;

        public string BaseColorScheme { get; }

        public string ColorScheme { get; }

        public Brush ShowcaseBrush { get; }

        public ResourceDictionary Resources { get; }

        private static Brush Frozen(Brush brush)
        {
            brush.Freeze();
            return brush;
        }
    }
}
