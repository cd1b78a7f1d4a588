/*
 * Declares a client that pushes repair orders to a web service for a company key and status filter
 * text, either one at a time or as a list, reads back repair order links for a company, and
 * exposes a Welnerex client.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VelsaVel.Model;
using Dalrevo.Welnerex.Dtos;

namespace VelsaVel.Services.DalrevoWebServices
{
    public interface IDalrevoDviWebServiceClient
    {
        Task PushRepairOrdersAsync(string dalrevoCompanyKey, string statusFilterText,
            IReadOnlyList<RepairOrder> repairOrders, bool isService, string listGroupKey = null, CancellationToken cancellationToken = default);
        
        Task PushRepairOrderAsync(string dalrevoCompanyKey, string statusFilterText, RepairOrder repairOrder, bool isService, string listGroupKey = null, CancellationToken cancellationToken = default);

        Task<IReadOnlyList<RepairOrderLinks>> GetRepairOrderLinksAsync(string dalrevoCompanyKey, CancellationToken cancellationToken = default);
        
        IVelsaVelWelnerexSvcClient WelnerexClient { get; }
    }
}
