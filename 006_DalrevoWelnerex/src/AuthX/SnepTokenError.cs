namespace Dalrevo.Welnerex.AuthX
{
    /// <summary>
    /// Success values are negative, and every failure is 0 or greater. Empty is 0, the default
    /// value of the enum.
    /// </summary>
    public enum SnepTokenError
    {
        /// <summary>
        /// Great news! Everything's working!
        /// </summary>
        OKWithExtraData = -2,

        /// <summary>
        /// Good news! Everthing's working!
        /// </summary>
        OK = -1,

        /// <summary>
        /// The token provided was empty and no further work was possible.
        /// </summary>
        Empty = 0,

        /// <summary>
        /// The passed token was not recognized as being a valid Snep Token.
        /// </summary>
        Unrecognized,

        /// <summary>
        /// The header indicated that the passed token was a Snep Token but
        /// was unable to be further deconstructed.
        /// </summary>
        Malformed,

        /// <summary>
        /// The token (whose structure was in alignment with header expectations)
        /// did not compute to the correct offered MAC value.
        /// </summary>
        HmacFailure,

        /// <summary>
        /// The Base64-encoded payload could not be parsed.
        /// </summary>
        PayloadBase64Error,

        /// <summary>
        /// The Base64-encoded payload was successfully parsed to a UTF-8 JSON string
        /// but could not then be parsed as the expected JSON schema.
        /// </summary>
        PayloadJsonError,
    }
}
