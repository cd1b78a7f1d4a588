using MahApps.Metro.Controls;

using System.Windows.Controls;

namespace VelsaVel.Views
{
    public partial class SettingsFlyout : Flyout
    {
        /// <summary>
        /// Code-behind only loads the XAML markup; there is no flyout logic here.
        /// </summary>
        public SettingsFlyout()
        {
            InitializeComponent();
        }
    }
}
