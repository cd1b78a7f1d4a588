/*
 * Wraps a request body with a new header in a JSON envelope with RequestHeader and RequestBody
 * keys, then turns it into a POST message to a relative path. The base class holds the header and
 * the path, and the generic subclass adds the body and does the serialization.
 */
using Newtonsoft.Json;
using VelsaVel.Data.WebServices.Omnique.Dtos;
using Meldanor.Utility;
using System;
using System.Net.Http;
using System.Net.Http.Headers;

namespace VelsaVel.Data.WebServices.Omnique
{
    public abstract class OmniReq
    {
        protected OmniReq( int companyId, string path )
        {
            // The header, and with it its RequestKey and timestamp, is fixed when the request
            // object is built, not when it is sent.
            this.RequestHeader = new OmniqueRequestHeader( companyId );
            this.Path = path ?? throw new ArgumentNullException( nameof( path ) );
        }

        public abstract HttpRequestMessage CreateRequest( out string jsonBody );

        #region Properties.
        [JsonProperty( "RequestHeader" )]
        public OmniqueRequestHeader RequestHeader { get; }

        [JsonIgnore]
        public string Path { get; }
        #endregion
    }


    public class OmniReq<TBody> : OmniReq
        where TBody : class
    {
        public OmniReq( int companyId, TBody body, string path )
            : base( companyId, path )
        {
            TBody nonNullBody = body ?? throw new ArgumentNullException( nameof( body ) );
            this.RequestBody = nonNullBody;
        }

        public override HttpRequestMessage CreateRequest( out string jsonBody )
        {
            // A relative Uri resolves only against the BaseAddress of the HttpClient that sends
            // it.
            Uri requestUri = new Uri( this.Path, UriKind.Relative );
            // Path is JsonIgnore, so only the header and body appear, and jsonBody hands back
            // exactly the text placed in the content.
            jsonBody = JsonConvert.SerializeObject( this, Formatting.Indented );
            HttpRequestMessage request = new HttpRequestMessage( HttpMethod.Post, requestUri )
                {
                    Content = new StringContent( jsonBody, Encoding2.Utf8NoBom, "application/json" ),
                    Properties = { [ "WebService.IsExplicitCall" ] = true, [ "WebService.RetryAttemptNumber" ] = 0 }
                };
            return request;
        }

        #region Properties.
        [JsonProperty( "RequestBody" )]
        public TBody RequestBody { get; }
        #endregion
    }
}
