using MahApps.Metro.Controls;

namespace VelsaVel.ServiceControl.Views
{
    /// <summary>
    /// Interaction logic for MainWindow.
    /// </summary>
    public partial class MainWindow : MetroWindow
    {
        /// <summary>
        /// Builds the window declared in MainWindow.xaml.
        /// </summary>
        public MainWindow() => this.InitializeComponent();
    }
}
