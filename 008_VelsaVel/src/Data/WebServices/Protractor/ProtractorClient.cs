/*
 * Wraps the Protractor integration REST API. The constructor turns a query-string-style connection
 * string into two GUIDs and a precomputed HMAC token. Every fetch goes through RequestAsync, which
 * calls RequestInnerAsync to append those three credentials as query parameters and send with
 * retries, then checks for a 2xx status and deserializes the JSON body. GetWorkOrdersAsync lists
 * work orders and then fetches each one in full. Contact lookups go through a per-instance,
 * lock-guarded cache of request tasks, so repeated or concurrent requests for one contact within
 * two hours share one call. Each public fetch method takes its HttpClient from the caller rather
 * than holding one.
 */
using Newtonsoft.Json;
using VelsaVel.Data.WebServices.Protractor.Dtos;
using Meldanor.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

#nullable enable

namespace VelsaVel.Data.WebServices.Protractor
{
    public sealed partial class ProtractorClient
    {
        /// <summary>
        /// Validates in order: null argument, then parseable as a query string, then both keys
        /// present and non-blank, then both values parseable as GUIDs; every failure after the null
        /// check raises UserReadableException naming the problem.
        /// </summary>
        public ProtractorClient( string connectionString )
        {
            if ( connectionString is null ) throw new ArgumentNullException( nameof(connectionString) );

            if ( !WebServiceUtility.TryParseQueryStringToDictionary( connectionString, out var csd ) )
                throw new UserReadableException( "The provided Protractor connection-string is not set correctly." );

            var connectionIdStr = csd.GetValueOrNull( "connectionId" );
            var apiKeyStr = csd.GetValueOrNull( "apiKey" );

            if ( string.IsNullOrWhiteSpace( connectionIdStr ) )
                throw new UserReadableException( "The 'connectionId' value is not set." );
            if ( string.IsNullOrWhiteSpace( apiKeyStr ) )
                throw new UserReadableException( "The 'apiKey' value is not set." );
            if ( !Guid.TryParse( connectionIdStr, out this.connectionIdGuid ) )
                throw new UserReadableException( "The 'connectionId' value is not a valid GUID." );
            if ( !Guid.TryParse( apiKeyStr, out this.apiKeyGuid ) )
                throw new UserReadableException( "The 'apiKey' value is not a valid GUID." );

            // Guid.TryParse accepts several layouts, such as hyphenated or braced, so reformatting
            // gives one canonical text no matter how the connection string wrote the value.
            this.connectionIdStr = this.connectionIdGuid.FmtInv( "N" ); // "N" => 32 "digits" without hyphen
            this.apiKeyStr = this.apiKeyGuid.FmtInv( "N" ); // "N" => 32 "digits" without hyphen

            // Computed once because both inputs are fixed for the instance's lifetime;
            // RequestInnerAsync sends it with every call.
            this.authentication = GenerateAuthenticationValue( this.apiKeyGuid, this.connectionIdGuid );
        }

        #region "private" fields

        private const bool DEBUG_MODE = false;

        /// <summary>
        /// The string forms are the values sent as query parameters; the Guid forms feed the HMAC
        /// and the ConnectionId property.
        /// </summary>
        private readonly string connectionIdStr;
        private readonly string apiKeyStr;
        private readonly Guid connectionIdGuid;
        private readonly Guid apiKeyGuid;
        private readonly string authentication;

        // Memoization of contact requests to prevent duplicate requests for the same contact.
        private readonly Dictionary<Guid, CachedContactRequest> contactsCache = new Dictionary<Guid, CachedContactRequest>();

        /// <summary>
        /// The base path ends with a slash so RequestInnerAsync can append relative paths such as
        /// "WorkOrder/" after the version segment.
        /// </summary>
        private static readonly Uri _baseUri = new Uri( "https://integration.protractor.com/IntegrationServices/1.0/" );
        private static readonly MediaTypeWithQualityHeaderValue _acceptJson = new MediaTypeWithQualityHeaderValue( "application/json" );
        /// <summary>
        /// Shared by all instances and used only for the streamed deserialization in RequestAsync;
        /// the Formatting setting affects only serialization output.
        /// </summary>
        private static readonly JsonSerializer _jsonSerializer = new JsonSerializer() { Formatting = Formatting.Indented };
        /// <summary>
        /// GetContactAsync replaces entries older than this on the next lookup;
        /// CachedContactRequest.IsExpired uses the same limit.
        /// </summary>
        private static readonly TimeSpan _contactsCacheMaxAge = TimeSpan.FromHours( 2d );

        #endregion
    }


    // Public Methods (alphabetical order):
    public sealed partial class ProtractorClient
    {
        public Guid ConnectionId => this.connectionIdGuid;

        //-

        public static string GenerateAuthenticationValue( Guid apiKey, Guid connectionId )
        {
            // HMAC-SHA1 keyed by the UTF-8 bytes of the API key's 32-digit text, computed over the
            // UTF-8 bytes of the connection id's text; the 20-byte digest becomes a 28-character
            // Base64 string ending in one '=' pad.
            var secretKey = apiKey.FmtInv( "N" ); // "N" => 32 "digits" without hyphen
            var secretKeyBytes = Encoding.UTF8.GetBytes( secretKey );

            var data = connectionId.FmtInv( "N" );
            var dataBytes = Encoding.UTF8.GetBytes( data );

            using ( var hmac = new HMACSHA1( secretKeyBytes ) )
            {
                var authenticationBytes = hmac.ComputeHash( dataBytes );
                return Convert.ToBase64String( authenticationBytes );
            }
        }
    }


    // "##_Private_Inner_Methods_##":
    public sealed partial class ProtractorClient
    {
        /// <summary>
        /// Builds the full URI once, then sends it. The GET and non-GET branches differ only in the
        /// HttpMethod used and the progress text. The response comes back unread
        /// (ResponseHeadersRead) and undisposed, so the caller owns it and must read the body
        /// before disposing it.
        /// </summary>
        private async Task<HttpResponseMessage> RequestInnerAsync( HttpClient httpClient, string method, string path, Dictionary<string, string>? queryParams, IProgress<string>? progress, CancellationToken cancellationToken )
        {
            progress?.Report( "RequestInnerAsync - Entered." );

            var ub = new UriBuilder( _baseUri );
            // Appending rather than assigning keeps the base path, so "Contact/{id}" ends up under
            // the version segment.
            ub.Path += path;

            // A caller-supplied dictionary is changed in place: the three credential keys below
            // are added to it, or overwrite same-named keys already there.
            if ( queryParams is null )
                queryParams = new Dictionary<string, string>(comparer: StringComparer.OrdinalIgnoreCase);
            queryParams["connectionId"] = this.connectionIdStr;
            queryParams["apiKey"] = this.apiKeyStr;
            queryParams["authentication"] = this.authentication;

            ub.Query = WebServiceUtility.CreateQueryString( queryParams );

            var requestUri = ub.Uri;

            // Retry schedule: when attempts 1 to 9 throw HttpRequestException, the code waits 1 s,
            // 2 s, 4 s and so on up to 256 s (511 s in total) before the next try. On attempt 10
            // the catch filter is false, so the exception propagates. Non-2xx responses are
            // returned, not retried.
            int maxRetries = 10;
            int retryDelayMs = 1000;

            if ( method == "GET" )
            {
                for ( var attempt = 1; attempt <= maxRetries; attempt++ )
                {
                    // A new message is built for each attempt because HttpClient refuses to send
                    // the same HttpRequestMessage twice.
                    using ( var req = new HttpRequestMessage( HttpMethod.Get, requestUri ) )
                    {
                        req.Headers.Accept.Add( _acceptJson );

                        // Metadata for message handlers in the pipeline; RetryAttemptNumber is
                        // zero-based, so the first send carries 0 and the tenth carries 9.
                        req.Properties["WebService.IsExplicitCall"] = true;
                        req.Properties["WebService.RetryAttemptNumber"] = attempt - 1;

                        progress?.Report( attempt == 1 ? "RequestInnerAsync - Sending GET Request." :
                                                         ("RequestInnerAsync - Sending GET Request. (retry # " + attempt + ")") );

                        try
                        {
                            return await httpClient.SendAsync( request: req, completionOption: HttpCompletionOption.ResponseHeadersRead, cancellationToken: cancellationToken ).ConfigureAwait( false );
                        }
                        catch ( HttpRequestException ) when ( attempt < maxRetries )
                        {
                            // The delay honors the token, so cancellation during backoff throws
                            // instead of starting another attempt.
                            await Task.Delay(retryDelayMs, cancellationToken).ConfigureAwait(false);
                            retryDelayMs *= 2;
                        }
                    }
                }

                using ( var req = new HttpRequestMessage( HttpMethod.Get, requestUri ) )
                {
                    req.Headers.Accept.Add( _acceptJson );

                    req.Properties["WebService.IsExplicitCall"] = true;
                    req.Properties["WebService.RetryAttemptNumber"] = maxRetries;

                    progress?.Report( "RequestInnerAsync - Sending GET Request. (final attempt)" );

                    return await httpClient.SendAsync( request: req, completionOption: HttpCompletionOption.ResponseHeadersRead, cancellationToken: cancellationToken ).ConfigureAwait( false );
                }
            }
            else
            {
                // Same schedule as the GET branch; the method text is wrapped in a new HttpMethod,
                // so any verb string is sent as given.
                for ( var attempt = 1; attempt <= maxRetries; attempt++ )
                {
                    using ( var req = new HttpRequestMessage( new HttpMethod( method ), requestUri ) )
                    {
                        req.Headers.Accept.Add( _acceptJson );

                        req.Properties["WebService.IsExplicitCall"] = true;
                        req.Properties["WebService.RetryAttemptNumber"] = attempt - 1;

                        progress?.Report( attempt == 1 ? "RequestInnerAsync - Sending request." :
                                                         ("RequestInnerAsync - Sending request. (retry # " + attempt + ")") );

                        try
                        {
                            return await httpClient.SendAsync( request: req, completionOption: HttpCompletionOption.ResponseHeadersRead, cancellationToken: cancellationToken ).ConfigureAwait( false );
                        }
                        catch ( HttpRequestException ) when ( attempt < maxRetries )
                        {
                            await Task.Delay(retryDelayMs, cancellationToken).ConfigureAwait(false);
                            retryDelayMs *= 2;
                        }
                    }
                }

                using ( var req = new HttpRequestMessage( new HttpMethod( method ), requestUri ) )
                {
                    req.Headers.Accept.Add( _acceptJson );

                    req.Properties["WebService.IsExplicitCall"] = true;
                    req.Properties["WebService.RetryAttemptNumber"] = maxRetries;

                    progress?.Report( "RequestInnerAsync - Sending request. (final attempt)" );

                    return await httpClient.SendAsync( request: req, completionOption: HttpCompletionOption.ResponseHeadersRead, cancellationToken: cancellationToken ).ConfigureAwait( false );
                }
            }
        }

        //-

        private async Task<T> RequestAsync<T>( HttpClient httpClient, string method, string path, Dictionary<string, string>? queryParams, bool debugMode, IProgress<string>? progress, CancellationToken cancellationToken )
        {
            // Nulls are rejected before any progress report or network call; queryParams may be
            // null, and RequestInnerAsync then creates its own dictionary.
            if ( httpClient is null ) throw new ArgumentNullException( nameof( httpClient ) );
            if ( method is null ) throw new ArgumentNullException( nameof( method ) );
            if ( path is null ) throw new ArgumentNullException( nameof( path ) );

            progress?.Report( "RequestAsync - Entered." );

            // The using block releases the response and its connection once the body has been
            // consumed or an exception has been thrown.
            using ( var resp = await this.RequestInnerAsync( httpClient: httpClient, method: method, path: path, queryParams: queryParams, progress: progress, cancellationToken: cancellationToken ).ConfigureAwait( false ) )
            {
                progress?.Report( "RequestInnerAsync - Returned." );

                // Every non-2xx status becomes a ProtractorCredentialsException carrying the
                // numeric status, the reason phrase and the body text read just above; for
                // example, a 404 gives "encountered 404 ("Not Found")".
                if ( !resp.StatusCode.Is2xxResponse() )
                {
                    var content = await resp.Content.ReadAsStringAsync( cancellationToken: cancellationToken ).ConfigureAwait( false );

                    throw new ProtractorCredentialsException( message: "Expected HTTP 2xx response, but encountered {0:D} (\"{1}\")".FmtInv( resp.StatusCode, resp.ReasonPhrase ) )
                              .AddHttpResponseData( resp, content, isPrimaryReason: true );
                }

                string? jsonString;

                // debugMode buffers the whole body as a string so it can be attached if
                // deserialization yields null; every caller in this class passes false.
                if ( debugMode )
                {
                    jsonString = await resp.Content.ReadAsStringAsync( cancellationToken: cancellationToken ).ConfigureAwait( false );

                    progress?.Report( "RequestAsync - Read response as string." );

                    var t = JsonConvert.DeserializeObject<T>( jsonString );

                    // A JSON body of literal null deserializes to null and is rejected here even
                    // when T is a nullable type.
                    if ( t is null )
                        throw new JsonException( "Deserialized body to null." )
                              .AddHttpResponseData( resp, jsonString, isPrimaryReason: true );

                    return t;
                }
                else
                {
                    // Deserializes straight from the response stream without holding the full body
                    // in memory.
                    using ( var respStream = await resp.Content.ReadAsStreamAsync( cancellationToken: cancellationToken ).ConfigureAwait( false ) )
                    using ( var sr = new System.IO.StreamReader( respStream ) )
                    using ( var jtr = new JsonTextReader( sr ) )
                    {
                        progress?.Report( "RequestAsync - Now deserializing response." );

                        var t = _jsonSerializer.Deserialize<T>( jtr );

                        // No body text can be attached on this path because the stream has already
                        // been read.
                        if ( t is null )
                            throw new JsonException( "Deserialized body stream to null." )
                                .AddHttpResponseData( resp, content: null /*Because the JSON is already consumed*/, isPrimaryReason: true );

                        return t;
                    }
                }
            }
        }
    }


    // "Unique" methods:
    public sealed partial class ProtractorClient
    {
        public async Task<IReadOnlyList<ProtractorWorkOrder>> GetWorkOrdersAsync( HttpClient httpClient, DateTime startDateTimeInclusive, DateTime endDateTimeExclusive, ProtractorWorkOrdersQuery type, IProgress<string>? progress, CancellationToken cancellationToken )
        {
            if ( httpClient is null ) throw new ArgumentNullException( nameof( httpClient ) );

            var qps = new Dictionary<string, string>( comparer: StringComparer.OrdinalIgnoreCase );
            // Only the date part is sent, so the time of day of both bounds is dropped; an end
            // value of 23:59 on some day sends just that day.
            qps["startDate"] = startDateTimeInclusive.FmtInv( "yyyy-MM-dd" );
            qps["endDate"]   = endDateTimeExclusive.FmtInv( "yyyy-MM-dd" );

            // Only InProgress maps to "true"; every other enum value sends "false".
            qps["readInProgress"] = type == ProtractorWorkOrdersQuery.InProgress ? "true" : "false";

            var r = await this.RequestAsync<ProtractorItemCollection<ProtractorWorkOrder>>( httpClient: httpClient, method: "GET", path: "WorkOrder/", queryParams: qps, debugMode: false, progress: progress, cancellationToken: cancellationToken ).ConfigureAwait( false );

            // A missing ItemCollection is treated as a malformed response rather than as an empty
            // list.
            var wiList = r.ItemCollection ?? throw new InvalidOperationException( "Unexpected JSON response: `ItemCollection` is null." );

            // Call GET /WorkOrder/{WorkOrderId} for each Work Order listed so we get complete data from Protractor's API:

            var fullWorkOrders = new List<ProtractorWorkOrder>();
            // Fetches run one at a time in list order, so N listed work orders cost N+1 requests,
            // and an exception from any single fetch aborts the whole call.
            foreach ( var shallowWorkOrder in wiList )
            {
                var fullWorkOrder = await this.GetWorkOrderAsync( httpClient, shallowWorkOrder.Id, progress, cancellationToken ).ConfigureAwait( false );
                if ( fullWorkOrder is not null )
                {
                    fullWorkOrders.Add( fullWorkOrder );
                }
            }

            return fullWorkOrders;
        }
        
        public async Task<ProtractorWorkOrder?> GetWorkOrderAsync( HttpClient httpClient, Guid workOrderId, IProgress<string>? progress, CancellationToken cancellationToken )
        {
            if ( httpClient is null ) throw new ArgumentNullException( nameof( httpClient ) );

            var path = "WorkOrder/" + workOrderId.ToString(); // `Guid.ToString()` always uses hyphens.

            var r = await this.RequestAsync<ProtractorWorkOrder>( httpClient: httpClient, method: "GET", path: path, queryParams: null, debugMode: false, progress: progress, cancellationToken: cancellationToken ).ConfigureAwait( false );

            return r;
        }

        //-

        /// <summary>Extracts each unique/distinct non-null <c>Guid</c> from each <see cref="ProtractorWorkOrder.Contact"/> instance in the <see cref="IReadOnlyCollection{ProtractorWorkOrder}"/>, it ignores <c>null</c> <c>Guid</c>s.</summary>
        public static IReadOnlyList<Guid> GetCustomerGuids( IReadOnlyCollection<ProtractorWorkOrder> workOrders )
        {
            if ( workOrders is null ) throw new ArgumentNullException( nameof( workOrders ) );
            // Empty input short-circuits to the shared empty array.
            if ( workOrders.Count == 0 ) return Array.Empty<Guid>();

            // For example, work orders whose contacts are A, none, A and B yield two Guids, A and
            // B.
            var custIdsJsonObj = workOrders.Select( wi => wi.Contact?.Id )
                                           .Where( contactGuid => contactGuid.HasValue )
                                           .Select( contactGuid => contactGuid!.Value )
                                           .Distinct()
                                           .ToList();

            return custIdsJsonObj;
        }

        public async Task<Dictionary<Guid, ProtractorContactDetails?>> GetProtractorContactsAsync( HttpClient httpClient, IReadOnlyList<Guid> customerGuids, IProgress<string>? progress, CancellationToken cancellationToken )
        {
            if ( httpClient is null ) throw new ArgumentNullException( nameof( httpClient ) );

            progress?.Report( "GetProtractorContactsAsync - Entered." );

            // ToList forces every task to be created, each through the cache, before WhenAll
            // awaits them together; one faulted request faults the whole await.
            var tasks = customerGuids.Select( guid => this.GetContactAsync( httpClient, guid, progress: progress, cancellationToken ) ).ToList();

            progress?.Report( "GetProtractorContactsAsync - Got task list. Now awaiting..." );

            var allResults = await Task.WhenAll( tasks ).ConfigureAwait( false );

            progress?.Report( "GetProtractorContactsAsync - Awaited tasks." );

            // Null results are dropped; keys come from each returned contact's own Id, not from
            // the Guid that was requested.
            var dict = allResults.Where( c => c is not null )
                                 .Select( c => c! )
                                 .ToDictionary( keySelector: c => c.Id );

            return dict;
        }

        internal Task<ProtractorContactDetails?> GetContactAsync( HttpClient httpClient, Guid contactId, IProgress<string>? progress, CancellationToken cancellationToken )
        {
            // The lock makes lookup and insert atomic, so concurrent callers for the same id
            // receive the same task instead of each sending a request; it is held while the task
            // is created, not while it is awaited.
            lock ( this.contactsCache )
            {
                var now   = DateTime.UtcNow;
                // An entry counts as fresh if it was created within the last two hours: one
                // created 1h59m ago is reused, while one created 2h01m ago is replaced by a new
                // request.
                var birth = now.Subtract( _contactsCacheMaxAge );

                if ( this.contactsCache.TryGetValue( contactId, out var cached ) && cached.Created >= birth )
                {   // Return non-stale response:
                    return cached.Task;
                }
                else
                {   // Make new request:
                    // The shared task keeps the progress reporter and cancellation token of the
                    // caller that created it; later callers' tokens do not affect it.
                    var t = this.MakeContactRequestAsync( httpClient, contactId, progress, cancellationToken );

                    // Stored before the task completes, so callers arriving mid-flight share it;
                    // Created records when the request started.
                    this.contactsCache[ contactId ] = new CachedContactRequest( contactId, now, task: t );
                    return t;
                }
            }
        }

        /// <summary>
        /// Not async, so a null httpClient throws synchronously inside GetContactAsync's lock,
        /// before anything is cached.
        /// </summary>
        internal Task<ProtractorContactDetails?> MakeContactRequestAsync( HttpClient httpClient, Guid contactId, IProgress<string>? progress, CancellationToken cancellationToken )
        {
            if ( httpClient is null ) throw new ArgumentNullException( nameof( httpClient ) );

            var path = "Contact/" + contactId.ToString(); // `Guid.ToString()` always uses hyphens.
            return this.RequestAsync<ProtractorContactDetails?>( httpClient, method: "GET", path: path, queryParams: null, debugMode: false, progress: progress, cancellationToken: cancellationToken );
        }

        //-

        public async Task<ProtractorServicePackageTemplate?> GetServicePackageTemplateAsync( HttpClient httpClient, Guid templateId, IProgress<string>? progress, CancellationToken cancellationToken )
        {
            if ( httpClient is null ) throw new ArgumentNullException( nameof( httpClient ) );

            var path = "ServicePackageTemplate/" + templateId.ToString(); // `Guid.ToString()` always uses hyphens.

            // RequestAsync throws JsonException on a null body, so this call either returns a
            // template or throws.
            var r = await this.RequestAsync<ProtractorServicePackageTemplate?>( httpClient: httpClient, method: "GET", path: path, queryParams: null, debugMode: false, progress: progress, cancellationToken: cancellationToken ).ConfigureAwait( false );

            return r;
        }
    }


    public sealed partial class ProtractorClient
    {
        /// <summary>
        /// Pairs a contact request task with the UTC time it started; GetContactAsync compares
        /// Created directly, while Age and IsExpired apply the same two-hour rule from the current
        /// time.
        /// </summary>
        internal class CachedContactRequest
        {
            public readonly Guid ContactId;
            public readonly DateTime Created;
            public readonly Task<ProtractorContactDetails?> Task;

            public CachedContactRequest( Guid contactId, DateTime created, Task<ProtractorContactDetails?> task )
            {
                this.ContactId = contactId;
                this.Created = created;
                // A null task is rejected, so every cached entry has something to await.
                this.Task = task ?? throw new ArgumentNullException( nameof( task ) );
            }

            public TimeSpan Age => DateTime.UtcNow - this.Created;

            public bool IsExpired => this.Age > _contactsCacheMaxAge;
        }
    }
}
