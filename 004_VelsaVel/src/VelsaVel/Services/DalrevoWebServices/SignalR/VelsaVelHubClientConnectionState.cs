/*
 * Lists the four states a hub client connection can report.
 */
namespace VelsaVel.Services.DalrevoWebServices.SignalR
{
    public enum VelsaVelHubClientConnectionState
    {
        Connecting,
        Connected,
        Reconnecting,
        Disconnected
    }
}
