using System.Windows.Controls;

namespace VelsaVel.ServiceControl.Views
{
    /// <summary>
    /// Interaction logic for StatusArea.xaml
    /// </summary>
    public partial class StatusArea : UserControl
    {
        /// <summary>
        /// Builds the visual tree declared in StatusArea.xaml; the data context is assigned
        /// elsewhere.
        /// </summary>
        public StatusArea() => this.InitializeComponent();
    }
}
