/*
 * Wraps a repair order mode and its row count as a status entry, keeping the typed mode beside the
 * base class's string fields.
 */
using System;

using VelsaVel.Model;

using Sfcd.Utility;

namespace VelsaVel.Data.ElevateDB.Janco
{
	internal class JstRepairOrderStatus : RepairOrderStatus
	{
		/// <summary>
		/// The enum member name becomes the config identifier, so renaming a member changes that
		/// identifier. Only EstimatesToday is flagged as the data-source default.
		/// </summary>
		public static JstRepairOrderStatus Create( JstRepairOrderStatusMode mode, Int32 count )
		{
			String description    = GetDescription( mode );
			Boolean isDefault     = mode == JstRepairOrderStatusMode.EstimatesToday;
			String configIdentifier = mode.ToString(); // e.g. `EstimatesAll`

			return new JstRepairOrderStatus( mode, description, count, configIdentifier, isDefault );
		}

		/// <summary>
		/// An unlisted mode gets text with its numeric value instead of an exception.
		/// </summary>
		private static String GetDescription( JstRepairOrderStatusMode mode )
		{
			return mode switch
			{
				JstRepairOrderStatusMode.EstimatesToday => "Estimates - Today",
				JstRepairOrderStatusMode.EstimatesWeek  => "Estimates - Week",
				JstRepairOrderStatusMode.EstimatesMonth => "Estimates - Month",
				JstRepairOrderStatusMode.EstimatesAll   => "Estimates - All",

				JstRepairOrderStatusMode.InvoicesToday => "Invoices - Today",
				JstRepairOrderStatusMode.InvoicesWeek  => "Invoices - Week",
				JstRepairOrderStatusMode.InvoicesMonth => "Invoices - Month",
				JstRepairOrderStatusMode.InvoicesAll   => "Invoices - All",
				JstRepairOrderStatusMode.InvoicesYear  => "Invoices - Year",

				_ => "Unknown JstRepairOrderStatusMode ({0:d})".FmtInv( (Int32)mode )
			};
		}

		/// <summary>
		/// The config identifier is passed to the base constructor in both the first and fourth
		/// positions.
		/// </summary>
		private JstRepairOrderStatus( JstRepairOrderStatusMode mode, String description, Int32 count, String configIdentifier, Boolean isDataSourceDefault )
			: base( configIdentifier, description, count, configIdentifier, isDataSourceDefault )
		{
			this.Mode = mode;
		}

		public JstRepairOrderStatusMode Mode { get; }
	}
}
