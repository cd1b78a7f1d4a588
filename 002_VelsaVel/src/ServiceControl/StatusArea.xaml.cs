/*
 * Code-behind for a WPF user control whose constructor only loads the layout declared in its XAML,
 * adding no state or behaviour.
 */
using VelsaVel.Services;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace VelsaVel.ServiceControl
{
    /// <summary>
    /// StatusArea.xaml の相互作用ロジック
    /// </summary>
    public partial class StatusArea : UserControl
    {
        public StatusArea()
        {
            InitializeComponent();
        }
    }
}
