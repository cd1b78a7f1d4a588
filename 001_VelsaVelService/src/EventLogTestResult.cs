namespace VelsaVel.Service
{
    /// <summary>
    /// Describes the result of checking an event log source registration.
    /// </summary>
    public enum EventLogTestResult
    {
        /// <summary>
        /// The specific log does not exist.
        /// </summary>
        SpecifiedLogDoesNotExist = 0,

        /// <summary>
        /// The specifed source does not exist in any log, and we were unable to list all the logs.
        /// </summary>
        SourceDoesNotExistButCouldNotCheckAllLogs = 1,

        /// <summary>
        /// The specified source does not exist in this or any other log.
        /// </summary>
        SourceDoesNotExist = 2,

        /// <summary>
        /// The specified source is registered in the Application log.
        /// </summary>
        SourceIsRegisteredWithApplicationLog = 3,

        /// <summary>
        /// The specifed source is registered in some other log.
        /// </summary>
        SourceIsRegisteredButNotWithSpecifiedLog = 4,

        /// <summary>
        /// The specified source is registered with the specified log.
        /// </summary>
        SourceIsRegisteredCorrectly = 5,
    }
}
