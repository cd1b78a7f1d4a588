using System;
using System.Collections.Generic;
using System.Net.Http;

namespace VelsaVel.Data.WebServices;

/// <summary>
///     Marker for Http Clients
/// </summary>
public interface IHttpClientTag
{
    /// <summary>
    ///     Returns a distinct set of origins (scheme://host) used to set-up service points.
    /// </summary>
    IReadOnlyCollection<Uri> DistinctOrigins { get; }

    /// <summary>
    /// Called on each new client before the factory's defaults and the caller's own configuration.
    /// </summary>
    void ConfigureHttpClient(HttpClient httpClient);

    /// <summary>
    /// Hook for per-request changes such as headers.
    /// </summary>
    void ConfigureHttpRequest(HttpRequestMessage request);
}
