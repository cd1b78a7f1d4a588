/*
 * Selects estimates or invoices within a time window: today, week, month, all, or a year (for
 * invoices only).
 */
namespace VelsaVel.Data.JancoStockTrac
{
    internal enum JstRepairOrderStatusMode
    {
        EstimatesToday,
        EstimatesWeek,
        EstimatesMonth,
        EstimatesAll,
        InvoicesToday,
        InvoicesWeek,
        InvoicesMonth,
        InvoicesAll,
        InvoicesYear
    }
}
