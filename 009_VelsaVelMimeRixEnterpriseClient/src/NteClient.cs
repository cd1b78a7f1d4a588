/*
 * Reaches one server by two routes from a single client object: plain GET requests to the tracsApi
 * and OData paths through an HttpClient, whose JSON bodies are streamed into model types, and LINQ
 * queries through an OData container rooted at TracsServices/odata/. The constructor derives both
 * base addresses from the same host name. When both user name and password are given, it gives
 * both routes the same credentials. Each TracsApi method only names or formats a relative path and
 * hands it to GetAsync. The OData methods build a filtered, descending-ordered query and cast it
 * back to DataServiceQuery to run it.
 */
using Microsoft.OData.Client;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using VelsaVel.MimeRixEnterpriseClient.OData;
using VelsaVel.MimeRixEnterpriseClient.TracsApi;
using Sfcd.Utility;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace VelsaVel.MimeRixEnterpriseClient
{
    public class NteClient
    {
        /// <summary>
        /// Its BaseAddress always ends in a slash, so the relative paths passed by the methods are
        /// appended to it rather than replacing its last segment.
        /// </summary>
        private readonly HttpClient httpClient;

        /// <summary>
        /// Rooted at TracsServices/odata/ under the same base address; the OData region queries it
        /// through LINQ.
        /// </summary>
        private readonly OData.Container odataClient;

        /// <summary>
        /// Default settings, shared by every instance and every call; GetAsync only reads with it.
        /// </summary>
        private static readonly JsonSerializer _jsonSerializer = new JsonSerializer();

        /// <summary>
        /// Creates an instance of <see cref="NteClient"/>.
        /// </summary>
        /// <param name="hostName">host name of server.</param>
        /// <param name="userName">user name used for basic integration.</param>
        /// <param name="password">password used for basic integration.</param>
        public NteClient(string hostName, string userName, string password)
        {
            httpClient = new HttpClient();
            httpClient.BaseAddress = CreateBaseUri(hostName);
            httpClient.DefaultRequestHeaders.Add("OData-MaxVersion", "4.0");
            httpClient.DefaultRequestHeaders.Add("OData-Version", "4.0");
            httpClient.DefaultRequestHeaders.Add("Accept", "application/json;odata-metadeta=minimal");
            httpClient.DefaultRequestHeaders.AcceptCharset.Add(new StringWithQualityHeaderValue("UTF-8"));
            httpClient.DefaultRequestHeaders.UserAgent.Add(new ProductInfoHeaderValue("Microsoft.ODAta.Client", "6.19.0"));

            odataClient = new OData.Container(CreateUriFromHostName(hostName));

            // If either value is null, neither the header nor the credentials are set, and every
            // request goes out without authentication.
            if (userName != null && password != null)
            {
                httpClient.DefaultRequestHeaders.Authorization = CreateAuthorizationHeader(userName, password);
                odataClient.Credentials = new NetworkCredential(userName, password);
            }
        }

        #region TracsApi CRUD

        /// <summary>
        /// Sends a GET for a path relative to BaseAddress and deserializes T straight from the
        /// response stream, without first reading the body into a string; the response is disposed
        /// once the reader finishes.
        /// </summary>
        private async Task<T> GetAsync<T>(string path, CancellationToken cancellationToken) where T : class
        {
            using (HttpResponseMessage response = await httpClient.GetAsync(path, cancellationToken).ConfigureAwait(false))
            {
                // A 404 yields null instead of an exception, so GetTracsCustomerAsync returns null
                // for an unknown id; every other non-success status throws HttpRequestException
                // from EnsureSuccessStatusCode.
                if (response.StatusCode == HttpStatusCode.NotFound)
                {
                    return null;
                }

                response.EnsureSuccessStatusCode();
                using (Stream stream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                using (TextReader reader = new StreamReader(stream))
                using (var jsonReader = new JsonTextReader(reader))
                {
                    return _jsonSerializer.Deserialize<T>(jsonReader);
                }
            }
        }

        //
        // GET shops
        //
        public Task<List<NapaShop>> GetShopsAsync(CancellationToken cancellationToken)
        {
            return GetAsync<List<NapaShop>>("tracsApi/shops", cancellationToken );
        }


        //
        // GET tracsApi/shops/{shopId}/workOrders/{workOrderNumberMin}/{workOrderNumberMax}
        //
        public Task<List<TracsWorkOrder>> GetTracsWorkOrdersAsync ( int shopId, int workOrderNumberMin, int workOrderNumberMax, CancellationToken cancellationToken )
        {
            // Invariant culture keeps the numbers as plain digits: shopId 3, min 100, max 200
            // gives tracsApi/shops/3/workOrders/100/200.
            string path = string.Format( CultureInfo.InvariantCulture, "tracsApi/shops/{0}/workOrders/{1}/{2}", shopId, workOrderNumberMin, workOrderNumberMax );

            return GetAsync<List<TracsWorkOrder>>( path, cancellationToken );
        }

        public Task<List<TracsCustomer>> GetTracsCustomersAsync ( int customerIdMin, int customerIdMax, CancellationToken cancellationToken )
        {
            string path = string.Format( CultureInfo.InvariantCulture, "tracsApi/customers/{0}/{1}", customerIdMin, customerIdMax );

            return GetAsync<List<TracsCustomer>>( path, cancellationToken );
        }

        public Task<TracsCustomer> GetTracsCustomerAsync ( int customerId, CancellationToken cancellationToken )
        {
            string path = string.Format( CultureInfo.InvariantCulture, "tracsApi/customers/{0}", customerId );

            return GetAsync<TracsCustomer>( path, cancellationToken );
        }

        #endregion

        #region OData CRUD

        //
        // GET Sales_Counts_By_Status(ShopId={shopId})?$count=true
        //
        public Task<List<WoStat>> GetWorkOrderStatusValuesAsync(int shopId, CancellationToken cancellationToken)
        {
            // Routes to the HttpClient variant, which passes the cancellation token on; the
            // container-based variant takes no token.
            return GetWorkOrderStatusValuesUsingHttpClientAsync(shopId, cancellationToken);
        }
       
        private async Task<List<WoStat>> GetWorkOrderStatusValuesUsingODataClientAsync( int shopId )
        {
            var result = (QueryOperationResponse<WoStat>) await odataClient.Sales_Counts_By_Status( shopId ).IncludeCount().ExecuteAsync().ConfigureAwait(false);
            return result.ToList();
        }

        private async Task<List<WoStat>> GetWorkOrderStatusValuesUsingHttpClientAsync(int shopId, CancellationToken cancellationToken)
        {
            string path = string.Format( CultureInfo.InvariantCulture, "TracsServices/odata/Sales_Counts_By_Status(ShopId={0})?$count=true", shopId );
            NapaStatusList listResult = await GetAsync<NapaStatusList>( path, cancellationToken ).ConfigureAwait(false);
            // Copies each entry of the OData value array into a WoStat; only Status and Count
            // carry over.
            return listResult.Items.Select( ws => new WoStat { Status = ws.Status, Count = ws.Count } ).ToList();
        }

        public async Task<List<SaleInfo>> GetWorkOrdersAsSalesAsync(int shopId, string status, bool? complete)
        {
            // Each Where is translated into the $filter of a single request, and IncludeCount adds
            // $count=true; a null status or complete adds no condition.
            IQueryable<SaleInfo> query = odataClient.Sales.IncludeCount().Where( s => s.ShopId == shopId );

            if ( status != null )
            {
                query = query.Where( s => s.WoStatus == status && s.ShopId == shopId );
            }

            if ( complete.HasValue )
            {
                query = query.Where( s => s.WorkComplete == complete.Value );
            }

            query = query.OrderByDescending( s => s.WoNumber );

            var result = await ( ( DataServiceQuery<SaleInfo> ) query ).GetAllPagesAsync().ConfigureAwait( false );

            return result.ToList();
        }

        //
        // GET WorkOrders/
        //
        public async Task<List<OData.WorkOrder>> GetWorkOrdersAsWorkOrdersAsync(int shopId, string status, CancellationToken cancellationToken)
        {
            // Unlike GetWorkOrdersAsSalesAsync, status is always part of the filter, so a null
            // status is compared with null rather than dropped; Expand brings each order's Vehicle
            // in the same response.
            IQueryable<OData.WorkOrder> query = odataClient.WorkOrders.Expand(wo => wo.Vehicle).Where(wo => wo.Status == status && wo.ShopId == shopId);

            query = query.OrderByDescending(s => s.WoNumber);

            return (await ((DataServiceQuery<OData.WorkOrder>) query).GetAllPagesAsync ().WithWaitCancellation (cancellationToken).ConfigureAwait (false)).ToList();
        }

        #endregion

        private static Uri CreateUriFromHostName(string hostName)
        {
            if (string.IsNullOrWhiteSpace(hostName))
            {
                throw new ArgumentNullException("hostName");
            }

            return new Uri(CreateBaseUri(hostName), "TracsServices/odata/");
        }

        /// <summary>
        /// A host name is served on its port 429; an absolute http(s) URI names the server itself.
        /// </summary>
        private static Uri CreateBaseUri(string hostName)
        {
            return Uri.TryCreate(hostName, UriKind.Absolute, out Uri uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
                ? new Uri(uri.AbsoluteUri.TrimEnd('/') + "/")
                : new Uri($"http://{hostName}:429");
        }

        private static AuthenticationHeaderValue CreateAuthorizationHeader(string userName, string password)
        {
            // Basic credential is Base64 of user:password, so user ab with password cd gives
            // YWI6Y2Q=; Encoding.ASCII turns any non-ASCII character into a question mark before
            // encoding.
            string authInfo = $"{userName}:{password}";
            string encodedAuthInfo = Convert.ToBase64String(Encoding.ASCII.GetBytes(authInfo));
            return new AuthenticationHeaderValue("Basic", encodedAuthInfo);
        }
    }
}
