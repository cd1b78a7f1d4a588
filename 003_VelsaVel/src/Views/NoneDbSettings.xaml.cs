/*
 * Code-behind for a settings control that only loads its XAML.
 */
using System.Windows.Controls;

namespace VelsaVel.Views
{
    public partial class NoneDbSettings : UserControl
    {
        public NoneDbSettings()
        {
            InitializeComponent();
        }
    }
}
