/*
 * Represents one ROWriter repair-order row and converts it into the shared RepairOrder model. The
 * row is mostly text columns, plus row GUIDs and six area-code, number and extension phone
 * triples. ToRepairOrder parses the text fields into typed values, gathers phones from this row
 * and a separate PhonesRow through ROWriterPhoneUtility, and tags the order with the PKPrefix
 * source prefix.
 */
using VelsaVel.Data.Common.ROWriter;
using VelsaVel.Model;
using System;

namespace VelsaVel.Data.SqlServer.ROWriter
{
	/// <summary>
	/// Implementing IROWriterRO lets ToRepairOrder hand this row itself to the phone utility.
	/// </summary>
	public class RepairOrdersRow
		: IROWriterRO
	{
		/// <summary>
		/// This static prefix is passed as the database argument of every RepairOrder built here.
		/// </summary>
		public static string PKPrefix { get; } = "ROWSql/";

		public RepairOrder ToRepairOrder( PhonesRow phonesRow )
		{
			var rowGuid = RowGuid.ToDalrevoIdentifier();
			var database = PKPrefix;
			// Order and customer numbers arrive as text and both go through
			// ToNumericDalrevoIdentifier with the same false argument.
			var roNo = RoNo.ToNumericDalrevoIdentifier( false );
			var status = Status;
			var custFirstName = Fname;
			var custLastName = Lname;
			var make = Make;
			var model = Model;
			// Year and Milage are also text, so the model year and the odometer are parsed from
			// strings here rather than read as numbers.
			var modelYear = Year.ToVehicleModelYear();
			var mileageOut = Milage.ToVehicleOdometer();
			// The utility receives this row, which carries the six phone triples, together with
			// the separate phonesRow.
			var phoneNumbers = ROWriterPhoneUtility.GetROWriterPhoneNumbers( this, phonesRow );

			var createdOn = Created;
			var scheduledOn = Rodate;
			var arrivedOn = Arrived;
			var payDate = PayDate;
			var promisedOn = Promised;

			var custRowGuid = CustomerRowGuid.ToDalrevoIdentifier();
			var custName = custFirstName;
			var custLastName2 = custLastName;
			var custId = CustNo.ToNumericDalrevoIdentifier( false );
			var custCompanyName = Bname;
			var custEmail = Email;

			// VehicleRowGuid uses DalrevoIdentifier.FromGuid, while the order and customer GUIDs
			// use the extension form; all three are nullable Guids. VehNo is text and goes through
			// FromText instead.
			var vehRowGuid = DalrevoIdentifier.FromGuid( VehicleRowGuid );
			var vehMfg = make;
			var vehModel = model;
			var vehYear = modelYear;
			var vehMileageOut = mileageOut;
			var vehPhoneNumbers = phoneNumbers;
			// Created fills argument 16, the same slot the MIMERIX mapping fills with CreatedOn.
			var vehInServiceDate = createdOn;
			var vehId = DalrevoIdentifier.FromText( VehNo, trimAndToUpper: false );
			var vehLicenseState = State;
			var vehLicenseTag = License;
			var vehVin = Vin;

			// Slot 21 takes PayDate where the MIMERIX mapping passes InvoicedOn. Slots 26 and 29
			// carry the customer number and the vehicle number, which the other mappings leave
			// null.
			return new RepairOrder(
				rowGuid,
				database,
				roNo,
				status,
				custRowGuid,
				custName,
				custLastName2,
				vehRowGuid,
				vehMfg,
				vehModel,
				vehYear,
				vehMileageOut,
				vehPhoneNumbers,
				null,
				null,
				vehInServiceDate,
				null,
				scheduledOn,
				arrivedOn,
				null,
				payDate,
				promisedOn,
				null,
				null,
				null,
				custId,
				custCompanyName,
				custEmail,
				vehId,
				vehLicenseState,
				vehLicenseTag,
				vehVin );
		}

		/// <summary>
		/// Parameters follow the row's column order. Created is the only date that cannot be null,
		/// and each phone is split into ac, phone and ext parameters numbered 1 to 6.
		/// </summary>
		public RepairOrdersRow( Guid? rowGuid, string roNo, string milage, string mileageIn, DateTime? rodate, DateTime created, DateTime? arrived, DateTime? promised, DateTime? payDate, string status, Guid? vehicleRowGuid, string vehNo, string make, string model, string year, string state, string license, string vin, Guid? customerRowGuid, string custNo, string fname, string lname, string bname, string email, string ac1, string phone1, string ext1, string ac2, string phone2, string ext2, string ac3, string phone3, string ext3, string ac4, string phone4, string ext4, string ac5, string phone5, string ext5, string ac6, string phone6, string ext6 )
		{
			this.RowGuid = rowGuid;
			this.RoNo = roNo;
			this.Milage = milage;
			this.MileageIn = mileageIn;
			this.Rodate = rodate;
			this.Created = created;
			this.Arrived = arrived;
			this.Promised = promised;
			this.PayDate = payDate;
			this.Status = status;
			this.VehicleRowGuid = vehicleRowGuid;
			this.VehNo = vehNo;
			this.Make = make;
			this.Model = model;
			this.Year = year;
			this.State = state;
			this.License = license;
			this.Vin = vin;
			this.CustomerRowGuid = customerRowGuid;
			this.CustNo = custNo;
			this.Fname = fname;
			this.Lname = lname;
			this.Bname = bname;
			this.Email = email;
			this.Ac1 = ac1;
			this.Phone1 = phone1;
			this.Ext1 = ext1;
			this.Ac2 = ac2;
			this.Phone2 = phone2;
			this.Ext2 = ext2;
			this.Ac3 = ac3;
			this.Phone3 = phone3;
			this.Ext3 = ext3;
			this.Ac4 = ac4;
			this.Phone4 = phone4;
			this.Ext4 = ext4;
			this.Ac5 = ac5;
			this.Phone5 = phone5;
			this.Ext5 = ext5;
			this.Ac6 = ac6;
			this.Phone6 = phone6;
			this.Ext6 = ext6;
		}

		public Guid? RowGuid { get; }
		public string RoNo { get; }
		public string Milage { get; }
		public string MileageIn { get; }
		public DateTime? Rodate { get; }
		public DateTime Created { get; }
		public DateTime? Arrived { get; }
		public DateTime? Promised { get; }
		public DateTime? PayDate { get; }
		public string Status { get; }
		public Guid? VehicleRowGuid { get; }
		public string VehNo { get; }
		public string Make { get; }
		public string Model { get; }
		public string Year { get; }
		public string State { get; }
		public string License { get; }
		public string Vin { get; }
		public Guid? CustomerRowGuid { get; }
		public string CustNo { get; }
		public string Fname { get; }
		public string Lname { get; }
		public string Bname { get; }
		public string Email { get; }
		public string Ac1 { get; }
		public string Phone1 { get; }
		public string Ext1 { get; }
		public string Ac2 { get; }
		public string Phone2 { get; }
		public string Ext2 { get; }
		public string Ac3 { get; }
		public string Phone3 { get; }
		public string Ext3 { get; }
		public string Ac4 { get; }
		public string Phone4 { get; }
		public string Ext4 { get; }
		public string Ac5 { get; }
		public string Phone5 { get; }
		public string Ext5 { get; }
		public string Ac6 { get; }
		public string Phone6 { get; }
		public string Ext6 { get; }
	}
}
