using System;

namespace VelsaVel.Services
{
    /// <summary>
    /// Bit flags; combine with bitwise OR. Each member is a distinct power of two, so adding one
    /// must use the next unused bit, 1 &lt;&lt; 4.
    /// </summary>
    [Flags]
    public enum HttpClientLogging
    {
        //None
        //  Typically shows nothing when a function is not able to report anything.
        None = 0,

        //AllRequests
        //  Log all requests, no matter the method/action requested.
        //  All request results will share a common format. The format depends on the method/action
        //  requested. /MachineInfo requests look different than /RepairOrders requests.
        AllRequests = 1 << 0,

        //AllResponses
        //  Log all responses received from the /RepairOrders service. Hooking this up has highlighted
        //  that the API sometimes provides output that cannot be deserialized. Providing a way
        //  to log all responses will help capture data that fails to parse at the Welnerex.
        AllResponses = 1 << 1,

        //BadResponsesWithBodies
        //  Log only responses that have a response code that's not 200 and also has
        //  the response bodies reported. This flag helps catch bad responses without also
        //  logging the body of a successful response, which is presumably operational and not
        //  as useful to know about. But good to have when you need it.
        BadResponsesWithBodies = 1 << 2,

        //LogBodies
        //  Log response bodies or not. Off by default since the logs are typically long with
        //  response body contents.
        LogBodies = 1 << 3,
    }

    /// <summary>
    /// Plain levels rather than flags; 3 is not Uris | Headers, so values must not be combined.
    /// </summary>
    [Obsolete("Used HttpClientLogging instead.")]
    public enum WebServiceClientLoggingLevel
    {
        None = 0,
        Uris = 1,
        Headers = 2,
        Bodies = 3
    }
}
