using System;
using System.Net.Http;

using Microsoft.Extensions.DependencyInjection;

using VelsaVel.Data.WebServices.Omnique;
using VelsaVel.Data.WebServices.ShopMonkey;
using VelsaVel.Data.WebServices.ShopWare;
using VelsaVel.Data.WebServices.TekMetric;
using VelsaVel.Services.DalrevoWebServices;
using VelsaVel.Services.UpdateChecker;
using VelsaVel.Services.Welnerex;

namespace VelsaVel.Data.WebServices;

/// <summary>Registers the named HttpClients that the web-service clients ask the IHttpClientFactory for.</summary>
public static class VelsaVelHttpClientsServiceCollectionExtensions
{
    public static IServiceCollection AddVelsaVelHttpClients(this IServiceCollection services)
    {
        if (services is null) throw new ArgumentNullException(nameof(services));

        // The Dalrevo web service and the update checker: the standard request headers.
        services.AddHttpClient(DalrevoDviServiceClient.HttpClientName, c => c.AddDefaultRequestHeaders());
        services.AddHttpClient(VelsaVelWelnerexWebServiceClient.HttpClientName, c => c.AddDefaultRequestHeaders());
        services.AddHttpClient(AzureBlobStorageUpdateCheckerClient.HttpClientName, c => c.AddDefaultRequestHeaders());

        // The vendors' clients: requests go through the vendor's rate limiter where it has one, sign-ins do not.
        services.AddTaggedHttpClient<TekMetricTag>(TekMetricClient.MainHttpClientName)
            .AddHttpMessageHandler(() => new TekmetricRateLimitHandler(TekmetricRateLimitConfig.Load()));
        services.AddTaggedHttpClient<TekMetricTag>(TekMetricClient.TokenHttpClientName);
        services.AddTaggedHttpClient<ShopMonkeyTag>(ShopMonkeyClient.MainHttpClientName)
            .AddHttpMessageHandler(() => new ShopMonkeyRateLimitHandler(ShopMonkeyRateLimitConfig.Load()));
        services.AddTaggedHttpClient<ShopMonkeyTag>(ShopMonkeyClient.TokenHttpClientName);
        services.AddTaggedHttpClient<OmniqueTag>(OmniqueClient.HttpClientName);
        services.AddTaggedHttpClient<ShopwareTag>(ShopWareClient.HttpClientName);

        return services;
    }

    /// <summary>
    /// A vendor's client: configured by its tag, sent through the tag's per-request hook, with the
    /// standard request headers.
    /// </summary>
    internal static IHttpClientBuilder AddTaggedHttpClient<TTag>(this IServiceCollection services, string name)
        where TTag : struct, IHttpClientTag
        => services
            .AddHttpClient(name, c =>
            {
                default(TTag).ConfigureHttpClient(c);
                c.AddDefaultRequestHeaders();
            })
            .ConfigurePrimaryHttpMessageHandler(() => DalrevoHttpClientFactory<TTag>.CreateHandler());
}
