namespace VelsaVel.Data.SqlServer
{
    /// <summary>Marks SQL Server authentication as Windows integrated security, in place of a user ID and password.</summary>
    public readonly struct UseWindowsAuth
    {
    }
}
