/*
 * Declares an async step that splits a list of repair orders into RepairOrdersGroup items by
 * status, given a fallback status.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VelsaVel.Model;

namespace VelsaVel.Data;

/// <summary>Regroups repair orders by status.</summary>
public interface IRepairOrdersStatusRegrouping
{
    Task<IReadOnlyList<RepairOrdersGroup>> RegroupByStatusAsync(IReadOnlyList<RepairOrder> repairOrders, RepairOrderStatus fallbackStatus, CancellationToken cancellationToken);
}
