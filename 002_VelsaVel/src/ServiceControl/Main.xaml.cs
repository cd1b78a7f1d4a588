/*
 * Code-behind for the main Metro window; it only loads the window's XAML-defined content.
 */
using MahApps.Metro.Controls;

namespace VelsaVel.ServiceControl
{
    public partial class MainWindow : MetroWindow
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
