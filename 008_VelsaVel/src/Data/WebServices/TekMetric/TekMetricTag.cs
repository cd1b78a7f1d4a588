/*
 * Reports no origins, so the factory's one-time setup sets no connection lease for this tag, and
 * both hooks are empty.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace VelsaVel.Data.WebServices.TekMetric;

/// <summary>
///     TekMetric http client tag.
/// </summary>
internal struct TekMetricTag : IHttpClientTag
{
    IReadOnlyCollection<Uri> IHttpClientTag.DistinctOrigins => Array.Empty<Uri>();

    void IHttpClientTag.ConfigureHttpRequest(HttpRequestMessage request)
    {
    }

    void IHttpClientTag.ConfigureHttpClient(HttpClient httpClient)
    {
    }
}
