using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VelsaVel.Model;

namespace VelsaVel.Data;

/// <summary>Data source that holds data for one or more shops.</summary>
public interface IMultipleShopDataSource
{
    /// <summary>
    /// A source may hold one shop or several.
    /// </summary>
    Task<IReadOnlyList<Shop>> GetShopsAsync(CancellationToken cancellationToken = default);

    /// <summary>
    /// The shop that reads act on. Change it before reading the data of another shop.
    /// </summary>
    DalrevoIdentifier CurrentShopId { get; set; }
}
