/*
 * Code-behind for a WPF user control that only loads its XAML-defined layout.
 */
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using VelsaVel.Services;

namespace VelsaVel.ServiceControl
{
    /// <summary>
    /// ServiceControlCorner.xaml に対するインタラクション ロジック
    /// </summary>
    public partial class ServiceControlCorner : UserControl
    {
        public ServiceControlCorner()
        {
            // Must run before any named XAML element of this control is used.
            this.InitializeComponent();

        }
    }
}
