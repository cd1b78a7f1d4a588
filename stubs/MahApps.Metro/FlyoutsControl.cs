// Stand-in for MahApps.Metro.Controls.FlyoutsControl (MahApps.Metro is not served): holds a MetroWindow's flyouts,
// laid over one another in a Grid.
using System.Windows;
using System.Windows.Controls;

namespace MahApps.Metro.Controls
{
    public class FlyoutsControl : ItemsControl
    {
        public FlyoutsControl()
        {
            ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(Grid)));
        }
    }
}
