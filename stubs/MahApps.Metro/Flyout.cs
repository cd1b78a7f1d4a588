// Stand-in for MahApps.Metro.Controls.Flyout (MahApps.Metro is not served): a panel at the window's right edge that shows
// while IsOpen is true; its template (Themes/Generic.xaml) has a close button that sets IsOpen to false.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace MahApps.Metro.Controls
{
    /// <summary>
    /// Opening or closing only switches Visibility between Visible and Collapsed, with no slide or
    /// fade, unlike MahApps.Metro's Flyout, which animates in and out.
    /// </summary>
    [TemplatePart(Name = "PART_CloseButton", Type = typeof(ButtonBase))]
    public class Flyout : HeaderedContentControl
    {
        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register(
            nameof(IsOpen),
            typeof(bool),
            typeof(Flyout),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((Flyout)d).UpdateVisibility()));

        static Flyout()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Flyout), new FrameworkPropertyMetadata(typeof(Flyout)));
        }

        public Flyout()
        {
            MetroWindow.UseThemeResource(this, BackgroundProperty, "MahApps.Brushes.ThemeBackground");
            MetroWindow.UseThemeResource(this, ForegroundProperty, "MahApps.Brushes.ThemeForeground");
            UpdateVisibility();
        }

        public bool IsOpen
        {
            get => (bool)GetValue(IsOpenProperty);
            set => SetValue(IsOpenProperty, value);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (GetTemplateChild("PART_CloseButton") is ButtonBase closeButton)
            {
                closeButton.Click += (s, e) => IsOpen = false;
            }
        }

        private void UpdateVisibility()
        {
            Visibility = IsOpen ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
