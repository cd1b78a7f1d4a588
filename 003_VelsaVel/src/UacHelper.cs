using System.Diagnostics;

namespace VelsaVel;

/// <summary>
/// Starting a program elevated: Windows shows the UAC prompt for the "runas" verb.
/// </summary>
public static class UacHelper
{
    public static ProcessStartInfo CreateElevatedProcessStartInfo(string fileName)
    {
        return new ProcessStartInfo(fileName)
        {
            UseShellExecute = true,
            Verb = "runas",
        };
    }
}
