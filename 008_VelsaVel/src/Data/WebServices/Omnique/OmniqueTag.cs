/*
 * Lists two origins for the factory's one-time connection-lease setup; both hooks are empty, so
 * clients made with this tag get only the factory's shared settings.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace VelsaVel.Data.WebServices.Omnique;

/// <summary>
///     Omnique http client tag.
/// </summary>
internal readonly struct OmniqueTag : IHttpClientTag
{
    private static readonly IReadOnlyList<Uri> _origins = new[]
    {
        OmniqueParameters.ProductionUri,
        OmniqueParameters.StagingUri,
    };

    IReadOnlyCollection<Uri> IHttpClientTag.DistinctOrigins => _origins;


    void IHttpClientTag.ConfigureHttpRequest(HttpRequestMessage request)
    {
    }

    void IHttpClientTag.ConfigureHttpClient(HttpClient httpClient)
    {
    }
}
