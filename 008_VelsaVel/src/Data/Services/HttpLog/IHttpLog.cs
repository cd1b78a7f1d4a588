using System;
using System.Net.Http;

namespace VelsaVel.Data.Services.HttpLog;

/// <summary>This interface provides logging of http requests and responses.
/// <para></para>All log methods themselves are synchronous to prevent thread synchronization issues that could
/// occur while enforcing novel execution order in multithreaded, single-site asynchronous execution environment.
/// <para></para>It is up to the Uri owner to consume and publish commands so that log methods are called in the
/// proper order.</summary>
/// https://learn.microsoft.com/en-us/dotnet/api/system.net.http.httprequestexception
/// https://learn.microsoft.com/en-us/dotnet/api/system.net.http.httpresponsemessage
public interface IHttpLog
{
    /// <summary>Assemble a complex dataset by intercepting a flat or serialized http request upon
    /// <see cref="HttpClient.SendAsync(HttpRequestMessage)"/> normally in the <see cref="HttpClient"/></summary>
    /// <remarks>Any stack used in this Grenade package should pop exactly one log,
    /// which is the same log that was pushed.</remarks>
    /// <param name="request">A LoggedRequest Instance as a copy of the caller's HttpRequestMessage.</param>
    LoggedRequest LogRequest(HttpRequestMessage request);

    /// <summary>Assemble a more complex dataset by publishing a flat or serialized Http request response
    /// to a Caller.</summary>
    /// upon <see cref="HttpClient.SendAsync(HttpRequestMessage)"/> normally in the
    /// <see cref="HttpClient"/>.
    /// <remarks>Any stack used in this Grenade package should pop exactly one log,
    /// which is the same log that was pushed.</remarks>
    /// <param name="request">A LoggedRequest that consolidates all request and response components to effectively
    /// log an Http verb/status ordered pair to an output space.
    /// <para></para>This dataset is implemented as
    /// assembled an "auto popped from head" data structure - LifoDto.</param>
    /// <param name="response">An HttpResponseMessage - assembled by a server to respond with a Result-Status pair;
    /// this is a source of the LifoDto not being used anywhere in this package, as it has already been resolved.</param>
    void LogResponse(LoggedRequest request, HttpResponseMessage response);

    /// <summary>
    /// Records a request that ended in HttpRequestException instead of a response. It takes the
    /// LoggedRequest returned by LogRequest, so the failure is paired with its request entry, and
    /// it is used in place of LogResponse for that request. Like the other log methods it is
    /// synchronous, so the caller must keep the call order: the request first, then exactly one
    /// response or error.
    /// </summary>
    void LogResponseError(LoggedRequest request, HttpRequestException httpEx);

}
