/*
 * Relative request paths on the Welnerex service, all under "/VelsaVel/Welnerex/".
 */
namespace Dalrevo.Welnerex.Dtos
{
    public static class WelnerexServiceUriPaths
    {
        public const string PostAuthenticate = "/VelsaVel/Welnerex/Authenticate";

        public const string PostShopDbContext = "/VelsaVel/Welnerex/ShopDbContext";

        public const string PostWorkOrders = "/VelsaVel/Welnerex/WorkOrders";

        public const string PostLaborOps = "/VelsaVel/Welnerex/LaborOps";

        /// <summary>
        /// Each GET of pending items has a matching POST of receipts, for labor items, notes,
        /// entity updates and entity inserts.
        /// </summary>
        public const string GetPendingLaborItems = "/VelsaVel/Welnerex/LaborItems";
        public const string PostLaborItemsReceipts = "/VelsaVel/Welnerex/LaborItemsReceipts";

        public const string GetPendingNotes = "/VelsaVel/Welnerex/Notes";
        public const string PostNotesReceipts = "/VelsaVel/Welnerex/NotesReceipts";

        /// <summary>
        /// The entity-update pair uses the WorkOrderStatus paths, and the insert pair uses
        /// PendingInserts and InsertsReceipts, so these paths do not repeat the constant names.
        /// </summary>
        public const string GetPendingEntityUpdates = "/VelsaVel/Welnerex/WorkOrderStatus";
        public const string PostEntityUpdatesReceipts = "/VelsaVel/Welnerex/WorkOrderStatusReceipts";

        public const string GetPendingEntityInserts = "/VelsaVel/Welnerex/PendingInserts";
        public const string PostEntityInsertsReceipts = "/VelsaVel/Welnerex/InsertsReceipts";

        public const string PostErrorReport = "/VelsaVel/Welnerex/Errors";
    }
}
