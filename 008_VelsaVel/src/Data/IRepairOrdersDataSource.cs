/*
 * Lists the available statuses and loads the repair orders for one status, either asynchronously
 * or synchronously through GetCachedRepairOrders.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VelsaVel.Model;

namespace VelsaVel.Data;

/// <summary>Reads repair orders by status.</summary>
public interface IRepairOrdersDataSource
{
    Task<IReadOnlyList<RepairOrderStatus>> GetStatusValuesAsync(CancellationToken cancellationToken = default);

    Task<IReadOnlyList<RepairOrder>> GetRepairOrdersAsync(RepairOrderStatus status, CancellationToken cancellationToken = default);

    /// <summary>
    /// Synchronous, and keyed by the same RepairOrderStatus as GetRepairOrdersAsync.
    /// </summary>
    IReadOnlyList<RepairOrder> GetCachedRepairOrders(RepairOrderStatus status);
}
