/*
 * Loads one repair order by its number and looks up the status of an order already loaded.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using VelsaVel.Model;

namespace VelsaVel.Data;

/// <summary>Reads single repair orders and their status.</summary>
public interface IRepairOrderDataSource
{
    /// <summary>
    /// Progress reports plain strings; the CancellationToken has no default here.
    /// </summary>
    Task<RepairOrder> GetRepairOrderAsync(DalrevoIdentifier repairOrderNumber, IProgress<string> progress, CancellationToken cancellationToken);

    Task<RepairOrderStatus> GetRepairOrderStatusAsync(RepairOrder ro, CancellationToken cancellationToken);
}
