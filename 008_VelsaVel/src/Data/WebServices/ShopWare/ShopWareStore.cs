/*
 * Keeps an in-memory cache of one tenant's repair orders, customers and vehicles for one shop,
 * filled page by page from ShopWareClient and keyed by record id. LoadRepairOrdersAsync is the
 * entry point. The first call pulls everything updated within the last seven days. Later calls
 * pull only what changed since the previous call, and drop repair orders older than seven days
 * together with customers and vehicles that no remaining order points to. Customers or vehicles
 * referenced by a cached order but not yet cached are then fetched one by one. GetRepairOrders and
 * GetRepairOrderCount read the cache under the lock on the repair order dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelsaVel.Data.WebServices.ShopWare.Dtos;
using Sfcd.Utility;

namespace VelsaVel.Data.WebServices.ShopWare;

public sealed class ShopWareStore(ShopWareClient client, int tenantId, int shopId)
{
    /// <summary>
    /// Shape shared by the three page getters, so the generic loaders can page any record type the
    /// same way.
    /// </summary>
    private delegate Task<ListDto<T>> PageGetterByDateFunc<T>(int pageIndex, int pageSize, UtcDateTime updatedAfterUtc,
        CancellationToken cancellationToken);

    /// <summary>
    /// Cache window: initial loads reach back this far, and cleanup drops repair orders last
    /// updated before now minus this span.
    /// </summary>
    private static readonly TimeSpan _maxAge = TimeSpan.FromDays(7);

    private readonly ShopWareClient client = client ?? throw new ArgumentNullException(nameof(client));

    private readonly Dictionary<int, RepairOrderDto> repairOrdersById = [];
    private readonly Dictionary<int, CustomerDto> customersById = [];
    private readonly Dictionary<int, VehicleDto> vehiclesById = [];
    /// <summary>
    /// Set once customers and vehicles have had a date-based bulk load. Until then, every call that
    /// asks for them does the bulk load.
    /// </summary>
    private bool hasInitialCustomersAndVehicles;

    public int TenantId { get; } = tenantId;

    public int ShopId { get; } = shopId;

    /// <summary>
    /// Holds the start time of the last completed load, not its end, so records changed while a
    /// load ran are fetched again next time. It is null until the first load finishes, and that
    /// null is what marks a call as initial.
    /// </summary>
    public UtcDateTime? LastUpdateUtc { get; private set; }

    public async Task LoadRepairOrdersAsync(bool includeCustomersAndVehicles, CancellationToken cancellationToken = default)
    {
        var utcNow = UtcDateTime.UtcNow;
        UtcDateTime getROsUpdatedAfterUtc;
        bool isInitialLoad;
        if (LastUpdateUtc.HasValue)
        {
            getROsUpdatedAfterUtc = LastUpdateUtc.Value;
            isInitialLoad = false;
        }
        else
        {
            getROsUpdatedAfterUtc = utcNow.Subtract(_maxAge);
            isInitialLoad = true;
        }

        if (!isInitialLoad)
        {
            // The cutoff is seven days before this call's start, so the cache window slides
            // forward with each call.
            DateTimeOffset removeOlderThan = (DateTimeOffset)utcNow.Subtract(_maxAge);
            RemoveOldItems(removeOlderThan);
        }

        await LoadRepairOrdersUsingDateAsync(getROsUpdatedAfterUtc, cancellationToken).ConfigureAwait(false);

        if (includeCustomersAndVehicles)
        {
            // Customers and vehicles are bulk loaded from the same window as repair orders, either
            // on the first call or on the first later call that asks for them. After that, only
            // the missing-record pass below adds to them.
            if (isInitialLoad || !hasInitialCustomersAndVehicles)
            {
                await LoadCustomersUsingDateAsync(getROsUpdatedAfterUtc, cancellationToken).ConfigureAwait(false);
                await LoadVehiclesUsingDateAsync(getROsUpdatedAfterUtc, cancellationToken).ConfigureAwait(false);
                hasInitialCustomersAndVehicles = true;
            }

            // a repair order's last update would update the updated at
            // so we need to make sure we get any customer and vehicles
            // that we are missing
            await LoadMissingCustomersAsync(cancellationToken).ConfigureAwait(false);
            await LoadMissingVehiclesAsync(cancellationToken).ConfigureAwait(false);
        }

        // Set only after every load step has succeeded. A failed or cancelled call leaves the old
        // value, so the next call retries from the same point.
        LastUpdateUtc = utcNow;
    }

    private void RemoveOldItems(DateTimeOffset removeOlderThan)
    {
        // All three dictionaries are locked, so pruning orders and their related records is one
        // step as seen by other holders of these locks.
        lock (repairOrdersById)
        lock (customersById)
        lock (vehiclesById)
        {
            List<int> removeKeys = [];
            foreach (var kv in repairOrdersById)
            {
                if (kv.Value.UpdatedAt < removeOlderThan.UtcDateTime)
                {
                    removeKeys.Add(kv.Key);
                }
            }

            // When no repair order is old enough, customers and vehicles are left untouched too.
            if (removeKeys.Count == 0)
            {
                return;
            }

            foreach (int removeKey in removeKeys)
            {
                repairOrdersById.Remove(removeKey);
            }

            // Collects the vehicle and customer ids that the remaining orders refer to. Any cached
            // vehicle or customer outside these sets is removed.
            var vehicleIds = repairOrdersById.Values.SelectWhereNotNullToHashSet(ro => ro.VehicleId);
            var customerIds = repairOrdersById.Values.SelectWhereNotNullToHashSet(ro => ro.CustomerId);
            RemoveNotIn(vehiclesById, vehicleIds);
            RemoveNotIn(customersById, customerIds);
        }
    }

    private static void RemoveNotIn<TKey, TValue>(Dictionary<TKey, TValue> dict, HashSet<TKey> hashSet)
    {
        // ToList copies the keys first, because removing from a Dictionary while enumerating its
        // Keys throws.
        foreach (var key in dict.Keys.Where(key => !hashSet.Contains(key)).ToList())
        {
            dict.Remove(key);
        }
    }

    private async Task LoadRepairOrdersUsingDateAsync(UtcDateTime updatedAfterUtc, CancellationToken cancellationToken)
    {
        await LoadUsingDateBatchedAsync((DateTimeOffset)updatedAfterUtc, GetRepairOrderPageAsync, repairOrdersById,
            cancellationToken).ConfigureAwait(false);
    }

    private async Task<ListDto<RepairOrderDto>> GetRepairOrderPageAsync(int pageIndex, int pageSize,
        UtcDateTime updatedAfterUtc, CancellationToken cancellationToken)
    {
        var rosPage = await client.GetRepairOrdersAsync(
            pageIndex,
            pageSize,
            tenantId: TenantId,
            shopId: ShopId,
            updatedAfterUtc: updatedAfterUtc,
            cancellationToken: cancellationToken).ConfigureAwait(false);
        return rosPage;
    }

    private async Task LoadCustomersUsingDateAsync(UtcDateTime updatedAfterUtc, CancellationToken cancellationToken)
    {
        await LoadUsingDateBatchedAsync((DateTimeOffset)updatedAfterUtc, GetCustomersPageAsync, customersById, cancellationToken)
            .ConfigureAwait(false);
    }

    private async Task<ListDto<CustomerDto>> GetCustomersPageAsync(int pageIndex, int pageSize,
        UtcDateTime updatedAfterUtc, CancellationToken cancellationToken)
    {
        // Customers and vehicles are queried by tenant only, unlike repair orders, which are also
        // filtered by ShopId.
        var customersPage = await client.GetCustomersAsync(pageIndex, pageSize, tenantId: TenantId,
            updatedAfterUtc: updatedAfterUtc, cancellationToken: cancellationToken).ConfigureAwait(false);
        return customersPage;
    }

    private async Task LoadVehiclesUsingDateAsync(UtcDateTime updatedAfterUtc, CancellationToken cancellationToken)
    {
        await LoadUsingDateBatchedAsync((DateTimeOffset)updatedAfterUtc, GetVehiclesPageAsync, vehiclesById, cancellationToken)
            .ConfigureAwait(false);
    }

    private async Task<ListDto<VehicleDto>> GetVehiclesPageAsync(int pageIndex, int pageSize,
        UtcDateTime updatedAfterUtc, CancellationToken cancellationToken)
    {
        var vehiclesPage = await client.GetVehiclesAsync(pageIndex, pageSize, tenantId: TenantId,
            updatedAfterUtc: updatedAfterUtc, cancellationToken: cancellationToken).ConfigureAwait(false);
        return vehiclesPage;
    }

    private static async Task LoadUsingDateAsync<TDto>(DateTimeOffset updatedAfterUtc,
        PageGetterByDateFunc<TDto> getPageAsync, Dictionary<int, TDto> dict, CancellationToken cancellationToken)
        where TDto : IShopWareDto
    {
        int pageIndex = 0;
        int soFar = 0;
        ListDto<TDto> rosPage;
        do
        {
            rosPage = await getPageAsync(pageIndex, 100, (UtcDateTime)updatedAfterUtc, cancellationToken)
                .ConfigureAwait(false);
            soFar += rosPage.Results.Count;
            pageIndex++;

            lock (dict)
            {
                foreach (var dto in rosPage.Results)
                {
                    dict[dto.Id] = dto;
                }
            }
        } while (soFar < rosPage.TotalCount && rosPage.Results.Count > 0);
    }

    private static async Task LoadUsingDateBatchedAsync<TDto>(DateTimeOffset updatedAfterUtc,
        PageGetterByDateFunc<TDto> getPageAsync, Dictionary<int, TDto> dict, CancellationToken cancellationToken)
        where TDto : IShopWareDto
    {
        // Page 0 is fetched alone to learn TotalPages; the remaining pages are requested in
        // parallel.
        var firstPage = await getPageAsync(0, 100, (UtcDateTime)updatedAfterUtc, cancellationToken).ConfigureAwait(false);
        lock (dict)
        {
            foreach (var dto in firstPage.Results)
            {
                dict[dto.Id] = dto;
            }
        }

        // Example: TotalPages 25 gives maxPageIndex 24. Rounds start at pages 1, 11 and 21, each
        // issuing ten requests, and the loop ends when nextPageIndex reaches 31. TotalPages of 0
        // or 1 skips the loop.
        int maxPageIndex = firstPage.TotalPages - 1;
        int nextPageIndex = 1;
        while (nextPageIndex <= maxPageIndex)
        {
            // Checked between rounds; the requests within a round also receive the token.
            cancellationToken.ThrowIfCancellationRequested();
            List<Task<ListDto<TDto>>> tasks = [];
            for (int i = 0; i < 10; i++)
            {
                var task = getPageAsync(nextPageIndex + i, 100, (UtcDateTime)updatedAfterUtc, cancellationToken);
                tasks.Add(task);
            }

            // Any failed page request faults WhenAll, so no page from that round is stored.
            var pages = await Task.WhenAll(tasks).ConfigureAwait(false);
            nextPageIndex += 10;

            lock (dict)
            {
                foreach (var dto in pages.SelectMany(listDto => listDto.Results))
                {
                    // Indexer assignment overwrites an existing entry, so a record seen again
                    // replaces the older copy.
                    dict[dto.Id] = dto;
                }
            }
        }
    }

    private Task LoadMissingCustomersAsync(CancellationToken cancellationToken)
    {
        return LoadMissingRORelatedDataAsync(
            ro => ro.CustomerId, customersById, client.GetCustomerAsync, cancellationToken);
    }

    private Task LoadMissingVehiclesAsync(CancellationToken cancellationToken)
    {
        return LoadMissingRORelatedDataAsync(
            ro => ro.VehicleId, vehiclesById, client.GetVehicleAsync, cancellationToken);
    }

    private async Task LoadMissingRORelatedDataAsync<TDto>(
        Func<RepairOrderDto, int?> getFKId,
        Dictionary<int, TDto> dict,
        Func<int, int, CancellationToken, Task<TDto>> getForeignEntityAsync,
        CancellationToken cancellationToken)
        where TDto : class, IShopWareDto
    {
        HashSet<int> ids;
        lock (repairOrdersById)
        {
            // Collects the foreign keys of cached orders that are set but not yet cached,
            // deduplicated so each record is fetched once.
            ids = repairOrdersById.Values.Select(getFKId)
                .Where(fkId => fkId.HasValue).Select(fkId => fkId!.Value).Where(fkId => !dict.ContainsKey(fkId))
                .ToHashSet();
        }

        if (ids.Count == 0)
        {
            return;
        }

        // Sends one request per missing id, all started at once with no limit on concurrency.
        var tasks = ids.Select(cId => getForeignEntityAsync(TenantId, cId, cancellationToken)).ToList();

        var customers = await Task.WhenAll(tasks).ConfigureAwait(false);

        lock (dict)
        {
            // Null results are skipped; their ids stay missing, so the next load requests them
            // again.
            foreach (var dto in customers.Where(dto => dto != null).Select(dto => dto))
            {
                dict[dto.Id] = dto;
            }
        }
    }

    public int GetRepairOrderCount(Func<RepairOrderDto, bool> predicate)
    {
        // Counts under the repair order lock, so a concurrent load cannot change the dictionary
        // during enumeration.
        lock (repairOrdersById)
        {
            return repairOrdersById.Values.Count(predicate);
        }
    }

    public IReadOnlyList<(RepairOrderDto RepairOrder, CustomerDto? Customer, VehicleDto? Vehicle)> GetRepairOrders(
        Func<RepairOrderDto, bool> predicate)
    {
        if (predicate == null)
        {
            throw new ArgumentNullException(nameof(predicate));
        }

        List<(RepairOrderDto, CustomerDto?, VehicleDto?)> list = [];
        lock (repairOrdersById)
        {
            foreach (var ro in repairOrdersById.Values)
            {
                if (predicate(ro))
                {
                    // Customer and vehicle come from the cache as it is now. The tuple types allow
                    // either to be null when no match is cached.
                    var customer = customersById.GetValueOrNull(ro.CustomerId);
                    var vehicle = vehiclesById.GetValueOrNull(ro.VehicleId);
                    list.Add((ro, customer, vehicle));
                }
            }
        }

        // Sorted by CreatedAt ascending after the lock is released, since dictionary order carries
        // no meaning.
        list.Sort((x, y) => x.Item1.CreatedAt.CompareTo(y.Item1.CreatedAt));
        return list;
    }
}
