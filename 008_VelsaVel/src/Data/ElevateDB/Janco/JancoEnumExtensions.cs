/*
 * Sorts repair order modes into estimate and invoice families and turns estimate statuses into
 * display text.
 */
using System;

using VelsaVel.Model;

using Sfcd.Utility;

namespace VelsaVel.Data.ElevateDB.Janco
{
	internal static class JancoEnumExtensions
	{
		/// <summary>
		/// Relies on enum ordering: a mode counts as an estimate mode when its numeric value lies
		/// between EstimatesToday and EstimatesAll inclusive, so new members must sit inside that
		/// range.
		/// </summary>
		public static Boolean IsEstimates( this JstRepairOrderStatusMode value ) => (Int32)value >= (Int32)JstRepairOrderStatusMode.EstimatesToday && (Int32)value <= (Int32)JstRepairOrderStatusMode.EstimatesAll;

		public static Boolean IsInvoices( this JstRepairOrderStatusMode value ) => (Int32)value >= (Int32)JstRepairOrderStatusMode.InvoicesToday && (Int32)value <= (Int32)JstRepairOrderStatusMode.InvoicesYear;

		/// <summary>
		/// An unlisted value yields text carrying its number instead of throwing.
		/// </summary>
		public static String GetROStatusText( this JstEstimateStatus status )
		{
			return status switch
			{
				JstEstimateStatus.BilledOut => "Billed out",
				JstEstimateStatus.Completed => "Completed",
				JstEstimateStatus.QuickQuote => "Quick quote",
				JstEstimateStatus.Estimate => "Estimate",
				_ => "Unknown JstEstimateStatus ({0:d})".FmtInv( (Int32)status )
			};
		}
	}
}
