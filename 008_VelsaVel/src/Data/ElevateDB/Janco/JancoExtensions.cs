/*
 * Sorts repair-order status modes into estimate and invoice ranges by their enum order, and gives
 * display text for estimate statuses.
 */
namespace VelsaVel.Data.ElevateDB.Janco
{
	internal static class JancoExtensions
	{
		/// <summary>
		/// This relies on the enum's declared order: every value from Archived through
		/// HistoricalNever counts, both ends included.
		/// </summary>
		public static bool IsEstimates(this JstRepairOrderStatusMode value)
		{
			return value >= JstRepairOrderStatusMode.Archived && value <= JstRepairOrderStatusMode.HistoricalNever;
		}

		public static bool IsInvoices(this JstRepairOrderStatusMode value)
		{
			return value >= JstRepairOrderStatusMode.InvoiceFromCopyEstimate && value <= JstRepairOrderStatusMode.CollectPayments;
		}

		public static string ToLocalizedString(this JstEstimateStatus status)
		{
			switch (status) {
				case JstEstimateStatus.BilledOut: return "Billed out";
				case JstEstimateStatus.Completed: return "Completed";
				case JstEstimateStatus.QuickQuote: return "Quick quote";
				case JstEstimateStatus.Estimate: return "Estimate";
				default:
				// Any value not named above, as well as Unknown itself, displays as "Unknown".
				case JstEstimateStatus.Unknown: return "Unknown";
			}
		}
	}
}
