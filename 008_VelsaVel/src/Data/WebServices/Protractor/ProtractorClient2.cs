/*
 * Binds a ProtractorClient to one HttpClient so callers need not pass a client on each call. Each
 * method forwards its arguments to the matching ProtractorClient method along with the held client
 * and returns that result unchanged. The constructor chooses where the client comes from: if
 * either metrics object is given, it builds its own handler chain, with a metrics handler over a
 * new HttpClientHandler; otherwise it asks the factory for the client registered under
 * HttpClientName. Passing the same ProtractorClient to several instances shares its contact cache.
 */
using VelsaVel.Data.WebServices.Protractor.Dtos;
using Meldanor.Utility;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

#nullable enable

namespace VelsaVel.Data.WebServices.Protractor
{
    public sealed class ProtractorClient2
    {
        /// <summary>This is the name used to create the instance of <see cref="HttpClient"/> for use in this client class.</summary>
        public const string HttpClientName = "ProtractorClient2";

        private readonly HttpClient      hc;
        private readonly ProtractorClient pc;

        public ProtractorClient2( IHttpClientFactory hcf, ProtractorClient pc, WebServiceApiMetrics? apiMetrics = null, WebServiceApiMetrics? aggregateMetrics = null )
        {
            if ( hcf is null ) throw new ArgumentNullException( nameof( hcf ) );

            // With metrics, the factory is not used at all, so any configuration registered under
            // HttpClientName does not apply to this client.
            if ( apiMetrics is not null || aggregateMetrics is not null )
            {
                HttpMessageHandler handler = new HttpClientHandler();
                var mh = new WebServiceMetricsHandler( apiMetrics, aggregateMetrics ) { InnerHandler = handler };

                // The HttpClient owns the metrics handler and, through it, the inner
                // HttpClientHandler.
                this.hc = new HttpClient( mh ); // `disposeHandler: true` by default.
            }
            else
            {
                this.hc = hcf.CreateClient( ProtractorClient2.HttpClientName );
            }

            this.pc = pc ?? throw new ArgumentNullException( nameof( pc ) );
        }

        /// <summary>
        /// Parses the connection string through ProtractorClient's constructor, so format errors
        /// surface as UserReadableException before any HttpClient is created.
        /// </summary>
        public ProtractorClient2( IHttpClientFactory hcf, string connectionString, WebServiceApiMetrics? apiMetrics = null, WebServiceApiMetrics? aggregateMetrics = null )
            : this( hcf, new ProtractorClient( connectionString ), apiMetrics, aggregateMetrics )
        {
        }

        //-

        public async Task<IReadOnlyList<ProtractorWorkOrder>> GetWorkOrdersAsync( DateTime startDateTimeInclusive, DateTime endDateTimeExclusive, ProtractorWorkOrdersQuery type, IProgress<string>? progress, CancellationToken cancellationToken )
        {
            var r = await this.pc.GetWorkOrdersAsync( httpClient: this.hc, startDateTimeInclusive, endDateTimeExclusive, type: type, progress: progress, cancellationToken: cancellationToken ).ConfigureAwait( false );
            return r;
        }

        public async Task<Dictionary<Guid, ProtractorContactDetails?>> GetProtractorContactsAsync( IReadOnlyList<Guid> customerGuids, IProgress<string>? progress, CancellationToken cancellationToken )
        {
            // Repeated lookups within two hours reuse the wrapped client's cached contact
            // requests.
            var r = await this.pc.GetProtractorContactsAsync( httpClient: this.hc, customerGuids, progress: progress, cancellationToken: cancellationToken ).ConfigureAwait( false );
            return r;
        }

        public async Task<ProtractorWorkOrder?> GetWorkOrderAsync( Guid workOrderId, IProgress<string>? progress, CancellationToken cancellationToken )
        {
            var r = await this.pc.GetWorkOrderAsync( httpClient: this.hc, workOrderId: workOrderId, progress: progress, cancellationToken: cancellationToken ).ConfigureAwait( false );
            return r;
        }

        public async Task<ProtractorServicePackageTemplate?> GetServicePackageTemplateAsync( Guid templateId, IProgress<string>? progress, CancellationToken cancellationToken )
        {
            var r = await this.pc.GetServicePackageTemplateAsync( httpClient: this.hc, templateId, progress, cancellationToken ).ConfigureAwait( false );
            return r;
        }
    }
}
