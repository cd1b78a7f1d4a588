/*
 * Contract for pushing a list of repair orders under a company key and a status filter text,
 * asynchronously and with cancellation.
 */
using VelsaVel.Model;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace VelsaVel.Services
{
    public interface IDalrevoWebService
    {
        Task PushRepairOrdersAsync(string dalrevoCompanyKey, string statusFilterText, IList<RepairOrder> repairOrders, CancellationToken cancellationToken);
    }
}
