/*
 * Code-behind for the configuration area control; constructing it only loads the content defined
 * in its XAML.
 */
namespace VelsaVel.ServiceControl
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for ConfigurationArea.xaml.
    /// </summary>
    public partial class ConfigurationArea : UserControl
    {
        public ConfigurationArea()
        {
            InitializeComponent();
        }
    }
}
