using System;
using System.Diagnostics.CodeAnalysis;


namespace Dalrevo.Welnerex.Dtos
{
    /// <summary>
    /// Holds every service endpoint as an absolute URI, built once from the base URI so callers
    /// never join paths themselves.
    /// </summary>
    public class WelnerexServiceUris
    {
        public WelnerexServiceUris(Uri baseUri)
        {
            if (baseUri == null) throw new ArgumentNullException(nameof(baseUri));
            // A relative base cannot be combined into endpoint addresses, so it is rejected here
            // rather than failing later at request time.
            if (!baseUri.IsAbsoluteUri) throw new ArgumentException(@"Argument must be an absolute URI.", nameof(baseUri));

            this.BaseUri = baseUri;
            this.PostAuthenticate = new Uri(baseUri, @"/VelsaVel/Welnerex/Authenticate");
            this.PostShopDbContext = new Uri(baseUri, @"/VelsaVel/Welnerex/ShopDbContext");
            this.PostWorkOrders = new Uri(baseUri, @"/VelsaVel/Welnerex/WorkOrders");
            this.PostLaborOps = new Uri(baseUri, @"/VelsaVel/Welnerex/LaborOps");
            this.GetPendingLaborItems = new Uri(baseUri, @"/VelsaVel/Welnerex/LaborItems");
            this.PostLaborItemsReceipts = new Uri(baseUri, @"/VelsaVel/Welnerex/LaborItemsReceipts");
            this.GetPendingNotes = new Uri(baseUri, @"/VelsaVel/Welnerex/Notes");
            this.PostNotesReceipts = new Uri(baseUri, @"/VelsaVel/Welnerex/NotesReceipts");
            // The pending entity updates endpoint uses the WorkOrderStatus path; renaming it here
            // changes the address the client calls.
            this.GetPendingEntityUpdates = new Uri(baseUri, @"/VelsaVel/Welnerex/WorkOrderStatus"); //temporarily this URI is called `WorkOrderStatus` per the docs 8/20/19
            this.PostEntityUpdatesReceipts = new Uri(baseUri, @"/VelsaVel/Welnerex/WorkOrderStatusReceipts"); //temporarily this URI is called `WorkOrderStatus` per the docs 8/20/19
            // Errors is the last endpoint set, and every endpoint shares the same path prefix
            // under the base host.
            this.PostErrorReport = new Uri(baseUri, @"/VelsaVel/Welnerex/Errors");
        }

        #region URIs
        /// <summary>
        /// The base URI of the service.
        /// </summary>
        public Uri BaseUri { get; }

        /// <summary>
        /// POST: Exchange a device token for a bearer token.
        /// </summary>
        public Uri PostAuthenticate { get; }

        /// <summary>
        /// POST: Retrieve Welnerex shop database context.
        /// </summary>
        public Uri PostShopDbContext { get; }

        /// <summary>
        /// POST: Send a set of work orders to Welnerex.
        /// </summary>
        public Uri PostWorkOrders { get; }

        /// <summary>
        /// POST: Send a set of labor operations to Welnerex.
        /// </summary>
        public Uri PostLaborOps { get; }

        /// <summary>
        /// GET: Retrieve a set of pending labor items from Welnerex.
        /// </summary>
        public Uri GetPendingLaborItems { get; }

        /// <summary>
        /// POST: Relay the result of applying labor item mutations to their respective labor operations in the ERP system.
        /// </summary>
        public Uri PostLaborItemsReceipts { get; }

        /// <summary>
        /// GET: Retrieve a set of pending notes from Welnerex.
        /// </summary>
        public Uri GetPendingNotes { get; }

        /// <summary>
        /// POST: Relay the result of applying note items mutations to their respective ERM note object.
        /// </summary>
        public Uri PostNotesReceipts { get; }

        /// <summary>
        /// GET: Retrieve a set of pending entity updates from Welnerex.
        /// </summary>
        public Uri GetPendingEntityUpdates { get; }

        /// <summary>
        /// POST: Relay the result of applying entity updates to the ERP system.
        /// </summary>
        public Uri PostEntityUpdatesReceipts { get; }

        /// <summary>
        /// POST: Send logged error reports to Welnerex.
        /// </summary>
        public Uri PostErrorReport { get; }
        #endregion URIs
    }
}
