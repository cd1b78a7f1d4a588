using VelsaVel.Config;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;

namespace VelsaVel.Service
{
    /// <summary>
    /// Describes generation of <see cref="VelsaVelMonitor"/> instances.
    /// </summary>
    public interface IVelsaVelMonitorFactoryService
    {
        /// <summary>
        /// Gets the VelsaVel configuration sets that are loaded for this instance.
        /// </summary>
        public IReadOnlyList<ServiceActualConfig> LoadedServiceConfigurations { get; }

        /// <summary>
        /// Creates monitors from this object's configurations.
        /// </summary>
        public IReadOnlyList<VelsaVelMonitor> CreateMonitors(SemaphoreSlim dviThrottle);
    }
}
