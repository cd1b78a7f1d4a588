/*
 * Holds one Mitchell customer phone row. ToPhoneNumberOrNull builds a PhoneNumber from the
 * description, the number joined through PhoneNumber.Concat with a null leading part, and the
 * extension.
 */
using VelsaVel.Model;

namespace VelsaVel.Data.SqlServer.Mitchell
{
	public class RepairOrders_CustomerPhonesRow
	{
		public PhoneNumber ToPhoneNumberOrNull()
		{
			return PhoneNumber.FromNullableString( this.Description, PhoneNumber.Concat( (string) null, this.PhoneNum ), this.Ext );
		}
		
		public RepairOrders_CustomerPhonesRow( int custId, int phoneId, string phoneNum, string ext, bool? display, string description )
		{
			this.CustId = custId;
			this.PhoneId = phoneId;
			this.PhoneNum = phoneNum;
			this.Ext = ext;
			this.Display = display;
			this.Description = description;
		}
		
		public int CustId { get; }
		public int PhoneId { get; }
		public string PhoneNum { get; }
		public string Ext { get; }
		public bool? Display { get; }
		public string Description { get; }
	}
}
