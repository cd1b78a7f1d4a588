// Stand-in for MahApps.Metro.Controls.IWindowPlacementSettings (MahApps.Metro is not served): where a MetroWindow
// loads and saves its size, position and state.
using ControlzEx.Standard;

namespace MahApps.Metro.Controls
{
    public interface IWindowPlacementSettings
    {
        WINDOWPLACEMENT? Placement { get; set; }

        bool UpgradeSettings { get; set; }

        void Reload();

        void Upgrade();

        void Save();
    }
}
