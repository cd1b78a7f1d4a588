/*
 * Represents the outcome of an authentication request as a closed set of cases that callers tell
 * apart by type. Success keeps the company key and server response, and exposes the shop id,
 * bearer token and expiry as wrappers built anew on each read. NetworkError holds a transport
 * exception or a cancellation, Unauthorized holds the 403 response text, and UnexpectedResponse
 * holds the exception describing any other reply. Every constructor rejects null arguments with
 * ArgumentNullException.
 */
using System;
using System.Net.Http;
using Dalrevo.Welnerex.Dtos;
using Sfcd.Utility;

namespace VelsaVel.Services.Welnerex
{
    public abstract class DalrevoWelnerexAuthenticateResult
    {
        /// <summary>
        /// Being private, this constructor can be called only from the nested classes, so the four
        /// cases declared here are the only possible results.
        /// </summary>
        private DalrevoWelnerexAuthenticateResult() 
        {
        }


        public sealed class Success: DalrevoWelnerexAuthenticateResult
        {
            public Success(string dalrevoCompanyKey, WelnerexAuthenticate_DownDto response)
            {
                DalrevoCompanyKey = dalrevoCompanyKey ?? throw new ArgumentNullException(nameof(dalrevoCompanyKey));
                Response = response ?? throw new ArgumentNullException(nameof(response));
            }

            /// <summary>
            /// The DALREVO key for the company this token was given to.
            /// </summary>
            public string DalrevoCompanyKey { get; }

            /// <summary>
            /// The response sent by the server.
            /// </summary>
            public WelnerexAuthenticate_DownDto Response { get; }

            /// <summary>
            /// Extracts <see cref="WelnerexAuthenticate_DownDto.TargetShopDbId"/> nicely.
            /// </summary>
            public ShopDbId ShopDbId => new ShopDbId(Response.TargetShopDbId);

            /// <summary>
            /// Really only a wrapper around <see cref="WelnerexAuthenticate_DownDto.BearerToken"/>.
            /// </summary>
            public WelnerexBearerToken AccessToken => new WelnerexBearerToken(Response.BearerToken);

            /// <summary>
            /// Extracts <see cref="WelnerexAuthenticate_DownDto.BearerTokenExpiresUtc"/> nicely.
            /// </summary>
            public UtcDateTime Expires => new UtcDateTime(Response.BearerTokenExpiresUtc);
        }


        public sealed class NetworkError: DalrevoWelnerexAuthenticateResult
        {
            public NetworkError(HttpRequestException httpEx)
            {
                Exception = httpEx ?? throw new ArgumentNullException(nameof(httpEx));
            }

            /// <summary>
            /// Both constructors store into the single base-typed Exception property, so callers
            /// must type-test it to tell an HTTP failure from a cancellation.
            /// </summary>
            public NetworkError(OperationCanceledException cancelEx)
            {
                Exception = cancelEx ?? throw new ArgumentNullException(nameof(cancelEx));
            }

            public Exception Exception { get; }
        }


        public sealed class Unauthorized: DalrevoWelnerexAuthenticateResult
        {
            public Unauthorized(string http403ResponseMessage)
            {
                // The message is required but may be empty; only null is rejected.
                Http403Message = http403ResponseMessage ?? throw new ArgumentNullException(nameof(http403ResponseMessage));
            }

            public string Http403Message { get; }
        }


        public sealed class UnexpectedResponse: DalrevoWelnerexAuthenticateResult
        {
            public UnexpectedResponse(HttpRequestException httpEx)
            {
                Exception = httpEx ?? throw new ArgumentNullException(nameof(httpEx));
            }

            public HttpRequestException Exception { get; }
        }
    }
}
