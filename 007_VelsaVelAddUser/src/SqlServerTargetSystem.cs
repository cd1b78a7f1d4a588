namespace VelsaVel.AddUser
{
    /// <summary>
    /// Enumeration of the product name of target system that a SQL Server database is an instance of.
    /// </summary>
    public enum SqlServerTargetSystem
    {
        /// <summary>
        /// The default value when this is unknown.
        /// </summary>
        None = 0,

        /// <summary>
        /// The value for an DALREVO database named <c>AllDataServiceCenter</c>.
        /// </summary>
        AllDataServiceCenter,

        /// <summary>
        /// The value <c>MaxxTraxx</c>.
        /// </summary>
        MaxxTraxx,

        /// <summary>
        /// The value for <c>Mitchell</c>.
        /// </summary>
        Mitchell,

        /// <summary>
        /// The value for <c>ROWriter</c>.
        /// </summary>
        ROWriter,

        /// <summary>
        /// The value <c>Vast</c>.
        /// </summary>
        Vast,
    }
}
