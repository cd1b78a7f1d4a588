// Stand-in for MahApps.Metro.Controls.MetroWindow (MahApps.Metro is not served): a plain WPF Window that lays its
// Flyouts over its content, takes its colours from the theme that ControlzEx's ThemeManager applied (if any), and
// restores and saves its size, position and state through GetWindowPlacementSettings.
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using ControlzEx.Standard;

namespace MahApps.Metro.Controls
{
    public class MetroWindow : Window
    {
        public static readonly DependencyProperty FlyoutsProperty = DependencyProperty.Register(
            nameof(Flyouts), typeof(FlyoutsControl), typeof(MetroWindow));

        private IWindowPlacementSettings? placementSettings;

        public MetroWindow()
        {
            UseThemeResource(this, BackgroundProperty, "MahApps.Brushes.ThemeBackground");
            UseThemeResource(this, ForegroundProperty, "MahApps.Brushes.ThemeForeground");
            UseThemeResource(this, BorderBrushProperty, "MahApps.Brushes.Accent");
        }

        public FlyoutsControl Flyouts
        {
            get => (FlyoutsControl)GetValue(FlyoutsProperty);
            set => SetValue(FlyoutsProperty, value);
        }

        /// <summary>Where the window's placement is kept; none (null) unless a derived window gives one.</summary>
        public virtual IWindowPlacementSettings? GetWindowPlacementSettings() => null;

        /// <summary>Follows a theme resource only when a theme has been applied, so an unthemed window keeps WPF's defaults.</summary>
        internal static void UseThemeResource(FrameworkElement element, DependencyProperty property, string key)
        {
            if (element.TryFindResource(key) != null)
            {
                element.SetResourceReference(property, key);
            }
        }

        protected override void OnInitialized(EventArgs e)
        {
            // The flyouts go in one Grid cell with the content, so an open flyout covers part of it.
            if (Flyouts != null)
            {
                var content = Content;
                Content = null;
                var grid = new Grid();
                grid.Children.Add(content as UIElement ?? new ContentPresenter { Content = content });
                grid.Children.Add(Flyouts);
                Content = grid;
            }

            base.OnInitialized(e);
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            placementSettings = GetWindowPlacementSettings();
            if (placementSettings == null)
            {
                return;
            }

            if (placementSettings.UpgradeSettings)
            {
                placementSettings.Upgrade();
                placementSettings.UpgradeSettings = false;
            }

            placementSettings.Reload();
            var placement = placementSettings.Placement;
            var bounds = placement?.normalPosition ?? default;
            if (placement == null || bounds.Right <= bounds.Left || bounds.Bottom <= bounds.Top)
            {
                return;
            }

            WindowStartupLocation = WindowStartupLocation.Manual;
            Left = bounds.Left;
            Top = bounds.Top;
            Width = bounds.Right - bounds.Left;
            Height = bounds.Bottom - bounds.Top;
            // A window saved minimized comes back in its normal state.
            WindowState = placement.showCmd == SW.SW_SHOWMAXIMIZED ? WindowState.Maximized : WindowState.Normal;
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            var bounds = RestoreBounds;
            if (e.Cancel || placementSettings == null || bounds.IsEmpty)
            {
                return;
            }

            placementSettings.Placement = new WINDOWPLACEMENT
            {
                length = 44, // sizeof(WINDOWPLACEMENT) in Win32
                showCmd = WindowState switch
                {
                    WindowState.Maximized => SW.SW_SHOWMAXIMIZED,
                    WindowState.Minimized => SW.SW_SHOWMINIMIZED,
                    _ => SW.SW_SHOWNORMAL,
                },
                normalPosition = new RECT
                {
                    Left = (int)bounds.Left,
                    Top = (int)bounds.Top,
                    Right = (int)bounds.Right,
                    Bottom = (int)bounds.Bottom,
                },
            };
            placementSettings.Save();
        }
    }
}
