/*
 * Code-behind for a settings control that only loads its XAML.
 */
using System.Windows.Controls;

namespace VelsaVel.Views
{
    public partial class WebServiceSettings : UserControl
    {
        public WebServiceSettings()
        {
            InitializeComponent();
        }
    }
}
