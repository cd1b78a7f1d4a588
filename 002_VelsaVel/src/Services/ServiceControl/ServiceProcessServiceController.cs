/*
 * Thin wrappers over System.ServiceProcess.ServiceController that read a service's status and
 * start mode or request a start or stop. They turn the expected failures into null or false
 * instead of exceptions. Each call opens and disposes its own controller, and
 * WindowsServiceStateSnapshot carries the result of a read.
 */
using System.ComponentModel;
using System.ServiceProcess;

namespace VelsaVel.Services.ServiceControl
{
    public static class ServiceProcessServiceController
    {
        /// <summary>
        /// The ServiceController constructor does not check that the service exists. Reading its
        /// properties for an unknown name throws InvalidOperationException, which becomes null
        /// here.
        /// </summary>
        public static WindowsServiceStateSnapshot? GetWindowsServiceStateSnapshot(string serviceName)
        {
            try
            {
                using (ServiceController serviceController = new ServiceController(serviceName))
                {
                    // All four properties are read inside the using block, before the controller
                    // is disposed.
                    return new WindowsServiceStateSnapshot(serviceController.ServiceName, serviceController.Status, serviceController.DisplayName, serviceController.StartType);
                }
            }
            catch (InvalidOperationException)
            {
                return null;
            }
        }

        /// <summary>
        /// Start only issues the request. True means the request was accepted, not that the service
        /// has reached Running. Either kind of failure gives false, and its detail is lost.
        /// </summary>
        public static bool StartService(string serviceName)
        {
            try
            {
                using (ServiceController serviceController = new ServiceController(serviceName))
                {
                    serviceController.Start();
                    return true;
                }
            }
            catch (Win32Exception)
            {
                return false;
            }
            catch (InvalidOperationException)
            {
                return false;
            }
        }

        public static bool StopService(string serviceName)
        {
            try
            {
                using (ServiceController serviceController = new ServiceController(serviceName))
                {
                    serviceController.Stop();
                    return true;
                }
            }
            catch (Win32Exception)
            {
                // Access is denied, or service can't be stopped, etc.
                return false;
            }
            catch (InvalidOperationException)
            {
                // Service is not installed. (Misnamed exception.)
                return false;
            }
        }
    }

    /// <summary>
    /// An immutable read of one service; the name and display name must be non-null, while status
    /// and start mode are stored as given.
    /// </summary>
    public class WindowsServiceStateSnapshot
    {
        public WindowsServiceStateSnapshot(string serviceName, ServiceControllerStatus status, string displayName, ServiceStartMode startMode)
        {
            this.ServiceName = serviceName ?? throw new ArgumentNullException(nameof(serviceName));
            this.Status = status;
            this.DisplayName = displayName ?? throw new ArgumentNullException(nameof(displayName));
            this.StartMode = startMode;
        }

        public string ServiceName { get; }

        public ServiceControllerStatus Status { get; }

        public string DisplayName { get; }

        public ServiceStartMode StartMode { get; }
    }
}
