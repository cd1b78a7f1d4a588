/*
 * Holds one status value and the number of orders carrying it, one per grouped query row.
 */
using System;
using System.Data.OleDb;

namespace VelsaVel.Data.Access.WinWorksAutoShop
{
	public class StatusValuesRow
	{
		public StatusValuesRow(
			String status,
			Int32 count
		)
		{
			this.Status = status;
			this.Count = count;
		}

		public String Status { get; }
		public Int32 Count { get; }
	}//end class StatusValuesRow;
}//end namespace
