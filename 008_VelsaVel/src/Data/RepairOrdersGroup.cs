/*
 * Pairs one repair-order status with a list of repair orders, rejecting a null status or list at
 * construction and exposing both as read-only properties afterwards.
 */
#nullable enable

using System;
using System.Collections.Generic;

using VelsaVel.Model;

namespace VelsaVel.Data
{
    public sealed class RepairOrdersGroup
    {
        public RepairOrdersGroup(RepairOrderStatus status, IReadOnlyList<RepairOrder> repairOrders)
        {
            Status = status ?? throw new ArgumentNullException(nameof(status));
            RepairOrders = repairOrders ?? throw new ArgumentNullException(nameof(repairOrders));
        }

        public RepairOrderStatus Status { get; }
        public IReadOnlyList<RepairOrder> RepairOrders { get; }
    }
}
