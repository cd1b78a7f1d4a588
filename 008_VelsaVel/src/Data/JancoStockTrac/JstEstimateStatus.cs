/*
 * Estimate status codes with explicit numeric values, where Unknown is zero and so is the default.
 */
namespace VelsaVel.Data.JancoStockTrac
{
    internal enum JstEstimateStatus
    {
        Unknown = 0,
        BilledOut = 45,
        Completed = 40,
        QuickQuote = 10,
        Estimate = 20
    }
}
