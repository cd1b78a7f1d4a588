/*
 * Lists two outcome kinds; Enabled, being zero, is the default value.
 */
namespace VelsaVel.Services.DalrevoWebServices.SignalR
{
    public enum AuthOutcomeKind
    {
        Enabled,
        ShopUnauthorized,
    }
}
