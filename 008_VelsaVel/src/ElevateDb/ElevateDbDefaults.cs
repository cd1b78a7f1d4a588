namespace VelsaVel.ElevateDb;

/// <summary>ElevateDB's own defaults.</summary>
public static class ElevateDbDefaults
{
    /// <summary>The encryption password an ElevateDB configuration has unless its owner changed it.</summary>
    public static string EncryptionPassword { get; } = "elevatesoft";
}
