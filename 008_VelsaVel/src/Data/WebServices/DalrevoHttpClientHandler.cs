/*
 * Delegating handler that runs a per-request hook, sets a 60-second connection lease for the
 * request's URI, then forwards the request to the wrapped HttpClientHandler.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace VelsaVel.Data.WebServices;

public class DalrevoHttpClientHandler : DelegatingHandler
{
    private readonly HttpClientHandler inner;
    private readonly Action<HttpRequestMessage> configureRequest;

    public DalrevoHttpClientHandler(
        HttpClientHandler inner,
        Action<HttpRequestMessage> configureRequest)
        : base(inner)
    {
        this.inner = inner ?? throw new ArgumentNullException(nameof(inner));
        this.configureRequest = configureRequest ?? throw new ArgumentNullException(nameof(configureRequest));
    }

    protected override Task<HttpResponseMessage> SendAsync(
        HttpRequestMessage request,
        CancellationToken cancellationToken)
    {
        if (request is null) { throw new ArgumentNullException(nameof(request)); }

        // The hook runs before the URI check, so the check sees the URI as the hook left it.
        configureRequest(request);

        if (request.RequestUri is null) { throw new InvalidProgramException($"{nameof(request.RequestUri)} is null."); }

        // force is false and the lease is 60,000 ms, the same value the factory sets per origin.
        ServicePointManager2.SetServicePointConnectionLeaseTimeout(request.RequestUri, force: false, 60_000);

        return base.SendAsync(request, cancellationToken);
    }
}
