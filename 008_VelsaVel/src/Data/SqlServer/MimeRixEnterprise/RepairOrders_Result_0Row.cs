/*
 * Holds an immutable row from the first repair-order result set: one phone of a customer with
 * matching work orders, filled by position through ReadRepairOrders_Result_0Row.
 */
namespace VelsaVel.Data.SqlServer.MimeRixEnterprise
{
	public class RepairOrders_Result_0Row
	{
		public RepairOrders_Result_0Row( int customerId, string phoneDescription, string phoneNumber, bool isPrimaryPhone )
		{
			this.CustomerId = customerId;
			this.PhoneDescription = phoneDescription;
			this.PhoneNumber = phoneNumber;
			this.IsPrimaryPhone = isPrimaryPhone;
		}

		public int CustomerId { get; }
		public string PhoneDescription { get; }
		public string PhoneNumber { get; }
		public bool IsPrimaryPhone { get; }
	}
}
