/*
 * Immutable holder for one row of the repair order hours query: a workid plus the summed cost,
 * price, sale and hour columns, each null when the database value is null.
 */
namespace VelsaVel.Data.Access.Mitchell
{
	/// <summary>
	/// Object representing the results of the repair order hours query.
	/// </summary>
	public class RepairOrderHoursRow
	{
		public RepairOrderHoursRow( int? workid, double? sumCost, double? sumPrice, double? sumSale, double? sumHoursCharged, double? sumHoursActual, double? sumHoursPay )
		{
			Workid = workid;
			SumCost = sumCost;
			SumPrice = sumPrice;
			SumSale = sumSale;
			SumHoursCharged = sumHoursCharged;
			SumHoursActual = sumHoursActual;
			SumHoursPay = sumHoursPay;
		}


		/// <summary>
		/// Matches the Status lineno of a repair order, which is RepairOrdersRow.Lineno.
		/// </summary>
		public int?      Workid           { get; }
		public double?   SumCost          { get; }
		public double?   SumPrice         { get; }
		public double?   SumSale          { get; }
		public double?   SumHoursCharged  { get; }
		public double?   SumHoursActual   { get; }
		public double?   SumHoursPay      { get; }
	}
}
