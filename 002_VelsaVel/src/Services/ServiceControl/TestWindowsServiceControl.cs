using System.IO;
using System.Reflection;

namespace VelsaVel.Services.ServiceControl
{
    public class TestWindowsServiceControl : IWindowsServiceControl
    {
        public string ServiceName => "FakeWindowsServiceName";

        private DalrevoWSStatus status = DalrevoWSStatus.Installed_EnabledAutomaticDelayed_Running;

        #region Interface implementation

        public WindowsServiceState GetCurrentServiceStatus()
        {
            Assembly? entryAssembly = Assembly.GetEntryAssembly();
            // Uses the entry assembly's location as the executable, so WindowsServiceState places
            // the config file beside it; with no entry assembly, both are null.
            return new WindowsServiceState(this.ServiceName, DalrevoWSServiceExecutableStatus.Valid, serviceExecutable: entryAssembly != null ? new FileInfo(entryAssembly.Location) : null, isRunAsAdmin: true, this.status);
        }

        public async Task SetServiceStartupAutomaticDelayedStartAsync()
        {
            // Because of ConfigureAwait(false), the field is written on a thread-pool thread
            // rather than the caller's context.
            await Task.Delay(500).ConfigureAwait(false);
            // Enabling delayed-automatic startup here also reports the service as running straight
            // away.
            this.status = DalrevoWSStatus.Installed_EnabledAutomaticDelayed_Running;
        }

        public async Task SetServiceDisabledAsync()
        {
            await Task.Delay(500).ConfigureAwait(false);
            this.status = DalrevoWSStatus.Installed_Disabled;
        }

        public async Task StartServiceAsync()
        {
            await Task.Delay(500).ConfigureAwait(false);
            this.status = DalrevoWSStatus.Installed_EnabledAutomaticDelayed_Running;
        }

        public async Task StopServiceAsync()
        {
            await Task.Delay(500).ConfigureAwait(false);
            this.status = DalrevoWSStatus.Installed_EnabledAutomaticDelayed_Stopped;
        }

        #endregion
    }
}
