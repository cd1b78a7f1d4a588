/*
 * Code-behind for the main window. It forwards the loaded and closing events to commands on the
 * main view model and runs the view model locator's cleanup on closing. It supplies its own window
 * placement settings and opens the first flyout when the settings button is clicked.
 */
using MahApps.Metro.Controls;
using System.Windows;

namespace VelsaVel.Views
{
    public partial class MainWindow : MetroWindow
    {
        public MainWindow()
        {
            InitializeComponent();
            Closing += (s, e) => ViewModelLocator.Cleanup();
        }

        /// <summary>
        /// A new placement settings object is returned on each call.
        /// </summary>
        public override IWindowPlacementSettings GetWindowPlacementSettings()
        {
            return new DalrevoRegistryWindowPlacementSettings();
        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            ((MainViewModel)DataContext).LoadedEventCommand.Execute(null);
        }

        private void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            ((MainViewModel)DataContext).ClosingEventCommand.Execute(null);
        }

        private void SettingsButton_Click(object sender, RoutedEventArgs e)
        {
            // Show the Settings Flyout (the first one)
            (Flyouts.Items[0] as Flyout).IsOpen = true;
        }
    }
}
