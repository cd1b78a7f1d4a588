/*
 * Lists one origin for the factory's one-time connection-lease setup; both hooks are empty, so
 * clients made with this tag get only the factory's shared settings.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace VelsaVel.Data.WebServices.ShopMonkey;

/// <summary>
///     ShopMonkey http client tag.
/// </summary>
internal readonly struct ShopMonkeyTag : IHttpClientTag
{
    private static readonly IReadOnlyCollection<Uri> _distinctOrigins = new Uri[]
    {
        ShopMonkeyUris.ProductionServiceUri,
    };

    IReadOnlyCollection<Uri> IHttpClientTag.DistinctOrigins => _distinctOrigins;

    void IHttpClientTag.ConfigureHttpRequest(HttpRequestMessage request)
    {
    }

    void IHttpClientTag.ConfigureHttpClient(HttpClient httpClient)
    {
    }
}
