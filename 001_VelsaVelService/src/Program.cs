using System.ServiceProcess;

namespace VelsaVel.Service
{
    internal static class Program
    {
        /// <summary>
        /// Runs the Windows service; the service control manager (mono-service here) calls OnStart and OnStop.
        /// </summary>
        private static void Main()
        {
            ServiceBase.Run(new VelsaVelWindowsService());
        }
    }
}
