// ReSharper disable InconsistentNaming
namespace VelsaVel.Data.ElevateDB.Janco;

/// <summary>Mirror of Janco's <c>enum DocType</c>.
/// <para></para>This method follows arbitrary/inconsistent ordering, brought in from web service in order to keep
/// the code "shallow" in that each method that accepts a Row instance as dynamic will use
/// the BrokeredRow.As&lt;T>.asPropertyValue&lt;T2> which uses dynamic method invocation and does not respond well
/// to advanced instance discovery rules.</summary>
internal enum JstEstimateStatus
{
    /// <summary>
    /// Values are the stored DocType codes, not an ordering. Keep the numbers even if the members
    /// are reordered.
    /// </summary>
    BilledOut = 45,
    Completed = 40,
    QuickQuote = 10,
    Estimate = 20,
}
