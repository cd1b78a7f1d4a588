using System;

namespace VelsaVel.Services.DalrevoWebServices.SignalR
{
    /// <summary>
    /// Plain holder for the push-connection settings. It is checked once at construction and cannot
    /// change afterwards.
    /// </summary>
    public sealed class PocoSignalRClientConfig : ISignalRClientConfig
    {
        public PocoSignalRClientConfig(Uri hubConnectionUri, string dalrevoCompanyKey, bool useAncSignalRClient)
        {
            this.HubConnectionUri = hubConnectionUri ?? throw new ArgumentNullException(nameof(hubConnectionUri));
            this.DalrevoCompanyKey    = dalrevoCompanyKey    ?? throw new ArgumentNullException(nameof(dalrevoCompanyKey));

            // The hub URI must be absolute. A relative URI would leave the client nothing to
            // connect to.
            if (!hubConnectionUri.IsAbsoluteUri) throw new ArgumentException("Value must be an absolute URI.", nameof(hubConnectionUri));

            this.UseAspNetCoreSignalRClient = useAncSignalRClient;
        }

        public Uri    HubConnectionUri             { get; }
        public string DalrevoCompanyKey                { get; }
        public bool   UseAspNetCoreSignalRClient   { get; }

        /// <summary>
        /// The hub URI is the service's base URI (SignalRBaseUri), so the classic client appends
        /// its default path, as DalrevoSignalRClient does.
        /// </summary>
        public bool   UseDefaultUriPath            => true;
    }
}
