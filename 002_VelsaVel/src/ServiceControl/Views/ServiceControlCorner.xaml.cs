/*
 * Code-behind for the ServiceControlCorner control; it only loads its XAML.
 */
using System.Windows.Controls;


namespace VelsaVel.ServiceControl.Views
{
    public partial class ServiceControlCorner : UserControl
    {
        public ServiceControlCorner()
        {
            InitializeComponent();
        }
    }
}
