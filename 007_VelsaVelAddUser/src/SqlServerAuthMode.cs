namespace VelsaVel.AddUser
{
    /// <summary>
    /// Specifies the type of authentication mode used by a SQL Server instance.
    /// </summary>
    public enum SqlServerAuthMode
    {
        /// <summary>
        /// Windows Authentication Only Mode.
        /// </summary>
        /// <remarks>
        /// <para>
        /// If the instance only has this mode enabled, then SQL Server login is not possible.
        /// <br/>
        /// This authentication mode is also referred to as <c>Integrated Security</c>.
        /// <br/>
        /// <br/>
        /// From https://msdn.microsoft.com/en-us/library/ms188470.aspx
        /// <br/>
        /// </para>
        /// <para>
        /// This mode is also referred to as Windows Authentication mode and is the default.Authentication is performed by using Windows Authentication.Connecting through a Windows user account provides a trusted connection andSQL Server uses the Windows principal token in any authentication process.
        /// </para>
        /// </remarks>
        WindowsAuthenticationOnly = 1,

        /// <summary>
        /// Mixed Mode.
        /// </summary>
        /// <remarks>
        /// <para>
        /// If the instance has this mode enabled, then login using SQL Server user names and passwords is possible,
        /// <br/>
        /// as well as login using Windows Integrated Security.
        /// </para>
        /// <para>
        /// From https://msdn.microsoft.com/en-us/library/ms188670.aspx
        /// <br/>
        /// </para>
        /// <para>
        /// Mixed mode (SQL Server authentication and Windows Authentication) to perform authentication.
        /// </para>
        /// </remarks>
        MixedMode = 2,
    }
}
