using System.Windows.Controls;

namespace VelsaVel.Views
{
    public partial class RepairOrdersToolBar : UserControl
    {
        /// <summary>
        /// Code-behind only loads the XAML; the control adds no logic here.
        /// </summary>
        public RepairOrdersToolBar()
        {
            InitializeComponent();
        }
    }
}
