/*
 * RepairOrdersRow holds one joined repair order row as read, and ToRepairOrder turns it into the
 * model's RepairOrder. The conversion parses the order number, splits the stored customer name
 * into first and last parts, labels and collects up to two phone numbers, converts the
 * identifiers, model year and mileage, and passes the estimate date, plate and VIN; every other
 * RepairOrder argument is null.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using VelsaVel.Model;
using Meldanor.Utility;

namespace VelsaVel.Data.Access.WinWorksAutoShop
{
	public class RepairOrdersRow
	{
		public RepairOrdersRow(
			String		orderNumber,
			String?		custID,
			String?		autoID,
			DateTime?	estWODate,
			DateTime?	promisedDate,
			DateTime?	completeDate,
			DateTime?	paidDate,
			DateTime?	startDate,
			String?		mileage,
			String?		status,
			String?		name,
			String?		homePhone,
			String?		workPhone,
			String?		phone1Desc,
			String?		phone2Desc,
			String?		autoMake,
			String?		autoModel,
			String?		autoYear,
			String?		autoLicPlate,
			String?		autoVIN,
			String?		autoMileage,
			String?		autoCustID
		)
		{
			this.OrderNumber	= orderNumber;
			this.CustID			= custID;
			this.AutoID			= autoID;
			this.EstWODate		= estWODate;
			this.PromisedDate	= promisedDate;
			this.CompleteDate	= completeDate;
			this.PaidDate		= paidDate;
			this.StartDate		= startDate;
			this.Mileage		= mileage;
			this.Status			= status;
			this.Name			= name;
			this.HomePhone		= homePhone;
			this.WorkPhone		= workPhone;
			this.Phone1Desc		= phone1Desc;
			this.Phone2Desc		= phone2Desc;
			this.AutoMake		= autoMake;
			this.AutoModel		= autoModel;
			this.AutoYear		= autoYear;
			this.AutoLicPlate	= autoLicPlate;
			this.AutoVIN		= autoVIN;
			this.AutoMileage	= autoMileage;
			this.AutoCustID		= autoCustID;
		}

		public String			OrderNumber	{ get; }
		public String?			CustID		{ get; }
		public String?			AutoID		{ get; }
		public DateTime?		EstWODate	{ get; }
		public DateTime?		PromisedDate{ get; }
		public DateTime?		CompleteDate{ get; }
		public DateTime?		PaidDate	{ get; }
		public DateTime?		StartDate	{ get; }
		public String?			Mileage		{ get; }
		public String?			Status		{ get; }
		public String?			Name		{ get; }
		public String?			HomePhone	{ get; }
		public String?			WorkPhone	{ get; }
		public String?			Phone1Desc	{ get; }
		public String?			Phone2Desc	{ get; }
		public String?			AutoMake	{ get; }
		public String?			AutoModel	{ get; }
		public String?			AutoYear	{ get; }
		public String?			AutoLicPlate{ get; }
		public String?			AutoVIN		{ get; }
		public String?			AutoMileage	{ get; }
		public String?			AutoCustID	{ get; }

		public RepairOrder ToRepairOrder()
		{
			// The order number allows zero here, but not where it is passed again further down.
			var dalrevoId = DalrevoIdentifier.FromText( this.OrderNumber, allowZero: true );

			//The `Name` in the database is last name first.
			string firstName;
			// The split happens at the comma position IndexOfOrd reports, and only if at least one
			// character follows it. For "Smith,John" the comma is at 5, so first is "John" and
			// last is "Smith"; "Smith, John" keeps the space, giving " John". For "Smith," nothing
			// follows, so the whole text, comma included, becomes the first name and the last name
			// is empty; a name with no comma does the same.
			string lastName;
			{
				// A null name is treated as empty, which falls into the no-comma branch and yields
				// two empty parts.
				string customerName     = this.Name ?? ""; //(`Name` is not required)
				int    indexOfLastComma = customerName.IndexOfOrd( ',' );

				if( indexOfLastComma > -1 && indexOfLastComma + 1 < customerName.Length )
				{
					firstName = customerName[(indexOfLastComma + 1)..];
					lastName  = customerName[0..indexOfLastComma];
				}
				else
				{
					firstName = customerName;
					lastName  = String.Empty;
				}//end if;
			}//end ;


			// Blank labels default to Home and Work; the numbers themselves still come from
			// HomePhone and WorkPhone.
			string? phone1Desc = this.Phone1Desc; //(If null or white-space)
			if( String.IsNullOrWhiteSpace( phone1Desc ) )
			{
				phone1Desc = "Home";
			}//end if;

			string? phone2Desc = this.Phone2Desc; //(If null or white-space)
			if( String.IsNullOrWhiteSpace( phone2Desc ) )
			{
				phone2Desc = "Work";
			}//end if;

			List<PhoneNumber> customerPhoneNumbers = new List<PhoneNumber>();
			var homePhone = PhoneNumber.FromNullableString( phone1Desc, HomePhone );
			var workPhone = PhoneNumber.FromNullableString( phone2Desc, WorkPhone );
			// Only non-null results are kept, so the list holds zero to two numbers, home before
			// work.
			if( homePhone != null )
			{
				customerPhoneNumbers.Add( homePhone );
			}//end if;

			if( workPhone != null )
			{
				customerPhoneNumbers.Add( workPhone );
			}//end if;

			IReadOnlyList<PhoneNumber> phoneNumbers = customerPhoneNumbers;

			// Arguments are positional, so adding or moving one shifts every later value.
			// Identifiers are converted here without allowing zero, and a null status becomes
			// empty text.
			return new RepairOrder(
				dalrevoId,
				"WINWORKS/",
				OrderNumber.ToTextDalrevoIdentifier( allowZero: false ),
				Status ?? String.Empty,
				CustID.ToTextDalrevoIdentifier( allowZero: false ),
				firstName,
				lastName,
				AutoID.ToTextDalrevoIdentifier( allowZero: false ),
				AutoMake,
				AutoModel,
				AutoYear.ToVehicleModelYear(),
				Mileage.ToVehicleOdometer(),
				phoneNumbers.GetPresentCustomerPhones(),
				null,
				null,
				null,
				null,
				null,
				null,
				null,
				null,
				EstWODate,
				null,
				null,
				null,
				null,
				null,
				null,
				null,
				null,
				AutoLicPlate,
				AutoVIN
			);
		}//end ToRepairOrder;
	}//end class RepairOrdersRow;
}//end namespace
