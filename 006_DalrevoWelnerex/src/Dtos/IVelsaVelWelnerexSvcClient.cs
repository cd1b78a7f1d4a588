/*
 * Contract for the client that talks to the Welnerex service. AuthenticateAsync takes the
 * credentials DTO, and every other method takes a WelnerexBearerToken along with its payload. The
 * methods fall into three groups: uploads of the shop context, labor ops and entities; reads of
 * pending labor items, notes, entity updates and entity inserts; and a receipts post for each of
 * those four reads. Every method accepts an optional CancellationToken.
 */
using System.Threading;
using System.Threading.Tasks;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using Dalrevo.Welnerex.Dtos.Internal;

namespace Dalrevo.Welnerex.Dtos
{
    public interface IVelsaVelWelnerexSvcClient
    {
        Task<WelnerexAuthenticate_DownDto> AuthenticateAsync(WelnerexAuthenticate_UpDto request, CancellationToken cancellationToken = default);

        Task PostShopDbContextAsync(WelnerexBearerToken token, WelnerexShopDbContext_UpDto dto, CancellationToken cancellationToken = default);

        Task PostLaborOpsGraphAsync(WelnerexBearerToken token, WelnerexLaborOpsGraph_UpDto dto, CancellationToken cancellationToken = default);

        /// <summary>
        /// The two PostEntitiesGraphAsync overloads are chosen at compile time by DTO type.
        /// BaseWelnerexEntitiesJsonConverter chooses between the same two types when reading JSON,
        /// using the identicalPreviousUpdateToken property.
        /// </summary>
        Task PostEntitiesGraphAsync(WelnerexBearerToken token, WelnerexEntities_UpDto dto, CancellationToken cancellationToken = default);

        /// <summary>
        /// Only the identical-update form returns a result, a WelnerexEntitiesIdenticalResponse.
        /// </summary>
        Task<WelnerexEntitiesIdenticalResponse> PostEntitiesGraphAsync(WelnerexBearerToken token, WelnerexEntitiesIdentical_UpDto dto, CancellationToken cancellationToken = default);

        Task<WelnerexLaborItemsList_DownDto> GetPendingLaborItemsAsync(WelnerexBearerToken token, CancellationToken cancellationToken = default);

        Task<WelnerexNotesList_DownDto> GetPendingNotesAsync(WelnerexBearerToken token, CancellationToken cancellationToken = default);

        Task<WelnerexEntityUpdates_DownDto> GetPendingEntityUpdatesAsync(WelnerexBearerToken token, CancellationToken cancellationToken = default);

        Task<WelnerexEntityInserts_DownDto> GetPendingEntityInsertsAsync(WelnerexBearerToken token, CancellationToken cancellationToken = default);

        Task PostLaborItemsReceiptsAsync(WelnerexBearerToken token, WelnerexLaborItemsList_ReceiptsDto dto, CancellationToken cancellationToken = default);

        Task PostNotesReceiptsAsync(WelnerexBearerToken token, WelnerexNotesList_ReceiptsDto dto, CancellationToken cancellationToken = default);

        Task PostEntityUpdatesReceiptsAsync(WelnerexBearerToken token, WelnerexEntityUpdates_ReceiptsDto dto, CancellationToken cancellationToken = default);

        Task PostEntityInsertsReceiptsAsync(WelnerexBearerToken token, WelnerexEntityInserts_ReceiptsDto dto, CancellationToken cancellationToken = default);
    }
}
