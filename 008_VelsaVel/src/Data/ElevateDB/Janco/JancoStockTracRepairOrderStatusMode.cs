namespace VelsaVel.Data.ElevateDB.Janco;

/// <summary>Mirror of Janco's <c>enum StatusMode</c>.
/// <para></para>This method follows arbitrary/inconsistent ordering, brought in from web service in order to keep
/// the code "shallow" in that each method that accepts a Row instance as dynamic will use
/// the BrokeredRow.As&lt;T>.asPropertyValue&lt;T2> which uses dynamic method invocation and does not respond well
/// to advanced instance discovery rules.</summary>
internal enum JstRepairOrderStatusMode
{
    /// <summary>
    /// Explicit numbers, so the stored or passed values stay stable whatever order the members are
    /// in.
    /// </summary>
    EstimatesToday = 0,
    EstimatesWeek = 1,
    EstimatesMonth = 2,
    EstimatesAll = 3,
    InvoicesToday = 4,
    InvoicesWeek = 5,
    InvoicesMonth = 6,
    InvoicesAll = 7,
    InvoicesYear = 8,
}
