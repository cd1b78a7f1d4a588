/*
 * Fixed names for the service and its event logging.
 */
namespace VelsaVel;

public static class ServiceValues
{
    public static string ServiceName => "VelsaVelService";
    public static string EventLogName => "DALREVO Connector";
    /// <summary>
    /// The event source shares the log's name.
    /// </summary>
    public static string EventSourceName => EventLogName;
    public static string BootstrapEventSourceName => "VelsaVelServiceBootstrap";
}
