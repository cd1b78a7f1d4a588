/*
 * Repair order statuses whose underlying values are the single-letter codes C, V, E and O.
 */
using System;

namespace VelsaVel.Data.Traction
{
    internal enum TractionRepairOrderStatus
    {
        Closed = 'C',
        Void = 'V',
        Estimate = 'E',
        Open = 'O'
    }
}
