/*
 * Gives each TractionAdvantage repair order status a single-character code as its underlying enum
 * value.
 */
#nullable disable

namespace VelsaVel.Data.Common.FreedomsoftTraction;

/// <summary>TractionAdvantage RO status values.</summary>
internal enum TractionRepairOrderStatus
{
    Closed = 'C',
    Void = 'V',
    Estimate = 'E',
    Open = 'O',
}
