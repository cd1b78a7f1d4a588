// Stand-in for Microsoft.OData.Client.DataServiceContext: the service root, the credentials, and the GET of OData JSON
// pages (value, @odata.nextLink) over HttpClient, handed to Newtonsoft.Json.
using System.IO;
using System.Net;
using System.Net.Http;
using System.Reflection;
using Newtonsoft.Json.Serialization;

namespace Microsoft.OData.Client
{
    /// <summary>
    /// Holds the service root and credentials, creates queries and runs them.
    /// </summary>
    public class DataServiceContext
    {
        private static readonly JsonSerializer _serializer = JsonSerializer.Create(new JsonSerializerSettings { ContractResolver = new OriginalNameContractResolver() });

        private HttpClient? _httpClient;

        public DataServiceContext(Uri serviceRoot)
        {
            BaseUri = serviceRoot ?? throw new ArgumentNullException(nameof(serviceRoot));
        }

        /// <summary>
        /// Gets the service root that entity set paths are resolved against.
        /// </summary>
        public Uri BaseUri { get; }

        /// <summary>
        /// Gets or sets the credentials sent when the service asks for them; set before the first request.
        /// </summary>
        public ICredentials? Credentials { get; set; }

        /// <summary>
        /// Creates a query over the entity set (or function call) at <paramref name="entitySetName"/>, relative to <see cref="BaseUri"/>.
        /// </summary>
        public DataServiceQuery<T> CreateQuery<T>(string entitySetName)
        {
            return new DataServiceQuery<T>(this, entitySetName);
        }

        /// <summary>
        /// GETs <paramref name="requestUri"/> and reads the "value" array; with <paramref name="allPages"/> follows each
        /// @odata.nextLink until the service gives none.
        /// </summary>
        internal async Task<List<T>> GetAsync<T>(Uri requestUri, bool allPages)
        {
            var result = new List<T>();
            for (Uri? next = requestUri; next != null;)
            {
                using (HttpResponseMessage response = await GetHttpClient().GetAsync(next).ConfigureAwait(false))
                {
                    response.EnsureSuccessStatusCode();
                    JObject page;
                    using (var reader = new JsonTextReader(new StreamReader(await response.Content.ReadAsStreamAsync().ConfigureAwait(false))) { DateParseHandling = DateParseHandling.DateTimeOffset })
                    {
                        page = JObject.Load(reader);
                    }

                    var items = page["value"]?.ToObject<List<T>>(_serializer);
                    if (items != null)
                        result.AddRange(items);

                    string? nextLink = (string?)page["@odata.nextLink"];
                    next = allPages && nextLink != null ? new Uri(next, nextLink) : null;
                }
            }
            return result;
        }

        private HttpClient GetHttpClient()
        {
            if (_httpClient == null)
            {
                var client = new HttpClient(new HttpClientHandler { Credentials = Credentials, PreAuthenticate = true });
                client.DefaultRequestHeaders.Add("Accept", "application/json;odata.metadata=minimal");
                client.DefaultRequestHeaders.Add("OData-Version", "4.0");
                client.DefaultRequestHeaders.Add("OData-MaxVersion", "4.0");
                _httpClient = client;
            }
            return _httpClient;
        }

        /// <summary>
        /// Reads and writes each property under its <see cref="OriginalNameAttribute"/> name where it has one.
        /// </summary>
        private sealed class OriginalNameContractResolver : DefaultContractResolver
        {
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                property.PropertyName = ODataUriWriter.GetServiceName(member);
                return property;
            }
        }
    }
}
