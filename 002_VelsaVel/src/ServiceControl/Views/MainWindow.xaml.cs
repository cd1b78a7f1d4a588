/*
 * Forwards the window's Loaded and Closing events to the LoadedCommand and ClosingCommand of the
 * MainViewModel in DataContext. A DataContext of any other type makes the cast throw
 * InvalidCastException.
 */
using System.ComponentModel;
using System.Windows;
using MahApps.Metro.Controls;

namespace VelsaVel.ServiceControl.Views
{
    /// <summary>
    /// Interaction logic for MainWindow.
    /// </summary>
    public partial class MainWindow : MetroWindow
    {
        public MainWindow() => this.InitializeComponent();

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            ((MainViewModel)this.DataContext).LoadedCommand.Execute(null);
        }

        /// <summary>
        /// The event args are left untouched, so this handler never cancels the close.
        /// </summary>
        private void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            ((MainViewModel)this.DataContext).ClosingCommand.Execute(null);
        }
    }
}
