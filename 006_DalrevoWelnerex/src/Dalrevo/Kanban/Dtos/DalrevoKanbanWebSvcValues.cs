/*
 * Holds the relative path for posting a repair order list, and the production base addresses of
 * the web service.
 */
using System;

namespace Dalrevo.Kanban.Dtos;

public static class DalrevoKanbanWebSvcValues
{
    public static string PostRepairOrderList => "/VelsaVel/QuickCreateList";

    /// <deprecated>
    /// This URI no-longer exists in our Azure subscription.
    /// </deprecated>
    [Obsolete("This URI no-longer exists in our Azure subscription.")]
    public static readonly string StagingBaseUri1 = "https://staging1.shop-portal.example";

    /// <summary>
    /// These are readonly fields, not constants, so assemblies that reference them read the value
    /// at run time.
    /// </summary>
    public static readonly string ProductionBaseUri1 = "https://www.shop-portal.example";
    public static readonly string ProductionBaseUri2 = "https://board.shop-portal.example";
}
