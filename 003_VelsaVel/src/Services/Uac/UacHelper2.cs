using System.Security.Principal;

namespace VelsaVel.Services.Uac;

/// <summary>
/// Whether this process already runs elevated.
/// </summary>
public static class UacHelper2
{
    public static bool IsRunAsAdmin()
    {
        using WindowsIdentity identity = WindowsIdentity.GetCurrent();
        return new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator);
    }
}
