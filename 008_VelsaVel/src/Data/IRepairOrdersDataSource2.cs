using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VelsaVel.Model;

namespace VelsaVel.Data;

/// <summary>Reads repair orders by status, single repair orders, and repair orders matching a principal.</summary>
public interface IRepairOrdersDataSource2 : IRepairOrdersDataSource, IRepairOrderDataSource
{
    /// <summary>
    /// Finds the orders linked to a principal, such as a customer, by its type name and identifier.
    /// </summary>
    Task<IReadOnlyList<RepairOrder>> GetMatchingRepairOrdersAsync(string principalType, DalrevoIdentifier principalIdentifier, CancellationToken cancellationToken);
}
