/*
 * Builds HttpClient instances for one tag type, all sharing one handler that decompresses GZip and
 * Deflate and runs the tag's per-request hook. On the first CreateHttpClient for a tag, a
 * 60-second connection lease is set on each origin the tag lists. Each new client then gets, in
 * order, the tag's settings, default headers, the base address and the caller's callback.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading;

namespace VelsaVel.Data.WebServices;

/// <summary>
///     Tag-based http client factor.
/// </summary>
/// <remarks>
///     Hides underlying ServicePoint implementations.
///     <para/>
///     Inspiration taken from https://github.com/aspnet/AspNetCore/blob/f30c02cdcf61e5886a43f7ac4448ba44c16062f7/src/Http/Http/src/DependencyInjection/DefaultHttpClientFactory.cs
/// </remarks>
public static partial class DalrevoHttpClientFactory<TTag> where TTag : struct, IHttpClientTag
{
    private static readonly object _lock = new();
    /// <summary>
    /// Static fields of a generic class exist once per closed type, so each TTag gets its own
    /// handler, shared by every client made for it.
    /// </summary>
    private static readonly DalrevoHttpClientHandler _longLifeHandler = CreateHandler();
    private static bool _hasSetServicePoint = false;

    /// <summary>
    /// The tag's per-request hook over a handler that accepts compressed responses.
    /// </summary>
    internal static DalrevoHttpClientHandler CreateHandler()
    {
        var tag = default(TTag);
        return new DalrevoHttpClientHandler(
            new HttpClientHandler { AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate },
            request => tag.ConfigureHttpRequest(request));
    }

    public static HttpClient CreateHttpClient(Uri? baseAddress = null, Action<HttpClient>? configureHttpClient = null)
    {
        var tag = Activator.CreateInstance<TTag>();

        SetServicePoint(tag);

        // Don't set timeout, it's handled by per-route resiliency implementations.
        var httpClient = new HttpClient(_longLifeHandler, disposeHandler: false);

        tag.ConfigureHttpClient(httpClient);

        httpClient.AddDefaultRequestHeaders();

        if (baseAddress is not null) { httpClient.BaseAddress = baseAddress; }

        // The callback runs last, so it can override earlier settings, except Timeout while a
        // debugger is attached.
        configureHttpClient?.Invoke(httpClient);

        // Remove timeout when debugging
        if (System.Diagnostics.Debugger.IsAttached)
            httpClient.Timeout = Timeout.InfiniteTimeSpan;

        return httpClient;
    }

    private static void SetServicePoint(TTag defaultTag)
    {
        if (!_hasSetServicePoint)
        {
            lock (_lock)
            {
                // Checked again inside the lock so racing first calls apply the lease once; a tag
                // with no origins still sets the flag.
                if (!_hasSetServicePoint)
                {
                    foreach (Uri uri in defaultTag.DistinctOrigins)
                    {
                        var servicePoint = ServicePointManager.FindServicePoint(uri);

                        // Don't persist connections.
                        servicePoint.ConnectionLeaseTimeout = 60_000;
                    }

                    _hasSetServicePoint = true;
                }
            }
        }
    }
}
