/*
 * Contract for a source of due items: list the available operations, fetch the items for a date
 * range and operation asynchronously, or get them through a synchronous cached variant.
 */
using VelsaVel.Model;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VelsaVel.Data
{
    public interface IDueItemsDataSource
    {
        Task<IList<string>> GetDueItemsOperationsAsync();
        Task<IList<DueItem>> GetDueItemsAsync(DateTime dateTimeStart, DateTime dateTimeEnd, string operation);
        IList<DueItem> GetCachedDueItems(DateTime dateTimeStart, DateTime dateTimeEnd, string operation);
    }
}
