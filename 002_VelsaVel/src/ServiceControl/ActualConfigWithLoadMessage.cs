namespace VelsaVel.ServiceControl
{
    /// <summary>
    /// Represents an <see cref="ActualConfig"/> object along with an associated load message.
    /// </summary>
    public struct ActualConfigWithLoadMessage
    {
        /// <summary>
        /// Config is null whenever nothing could be imported; Message always explains the outcome,
        /// success or failure, so callers can show it either way.
        /// </summary>
        public ActualConfigWithLoadMessage( Config.ActualConfig config, string message )
        {
            this.Config = config;
            this.Message = message;
        }

        public Config.ActualConfig Config { get; }
        public string Message { get; }
    }
}
