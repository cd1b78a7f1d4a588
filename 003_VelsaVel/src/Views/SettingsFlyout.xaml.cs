using MahApps.Metro.Controls;

using System.Windows.Controls;

namespace VelsaVel.Views
{
    public partial class SettingsFlyout : Flyout
    {
        /// <summary>
        /// Loads the XAML markup; once loaded, the view model's Loaded command runs.
        /// </summary>
        public SettingsFlyout()
        {
            InitializeComponent();
        }

        private void SettingsFlyout_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            ((SettingsFlyoutViewModel)DataContext).LoadedEventCommand.Execute(null);
        }
    }
}
