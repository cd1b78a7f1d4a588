/*
 * Holds one row of the repair order query, with vehicle and customer fields joined in, and
 * converts it into the model RepairOrder. The constructor takes the 42 columns in select-list
 * order, which ReadRepairOrdersRow supplies. ToRepairOrder combines the six customer phone triples
 * with the labels from the PhoneFields row.
 */
using VelsaVel.Data.Common.ROWriter;
using VelsaVel.Model;
using Meldanor.Utility;
using System;
using System.Data.OleDb;
using System.Linq;

namespace VelsaVel.Data.Access.ROWriter
{
public class RepairOrdersRow : IROWriterRO
{

/// <summary>
/// Every RepairOrder built here receives this prefix next to its identifier.
/// </summary>
public static string PKPrefix =>
"ROW/";

/// <summary>
/// phonesRow comes from GetPhoneKindsAsync, and one instance is shared by all rows of one load.
/// </summary>
public RepairOrder ToRepairOrder( PhonesRow phonesRow )
{
	// Both mileage columns are parsed, and the larger reading becomes the odometer.
	var odometerValuesExpr = 
	new[]
	{
	Milage.ToVehicleOdometer(),
	MileageIn.ToVehicleOdometer(),
	};

	// The person and business names go through ROClean. Make, model, email and the vehicle details
	// pass through as read.
	var firstName = ROWriterUtility.ROClean( Fname );
	var lastName = ROWriterUtility.ROClean( Lname );
	var businessName = ROWriterUtility.ROClean( Bname );
	var make = Make;
	var model = this.Model;
	var year = Year.ToVehicleModelYear();
	var odometer = odometerValuesExpr.Max();

	// ROWriterPhoneUtility receives this row's Ac, Phone and Ext triples along with the six
	// labels.
	var phones = ROWriterPhoneUtility.GetROWriterPhoneNumbers( this, phonesRow );

	// The RO's own row GUID is the identifier. The RO number, customer number and vehicle number
	// are passed separately as text identifiers.
	var repairOrderIdentifier = RowGuid.ToDalrevoIdentifier();

	// The arguments are positional. The nulls fill values this row does not supply, and Created,
	// Rodate, Arrived, PayDate and Promised go in as read.
	var converted =
	new RepairOrder
	(
	repairOrderIdentifier,
	PKPrefix,
	RoNo.ToTextDalrevoIdentifier( false ),
	Status,
	CustomerRowGuid.ToDalrevoIdentifier(),
	firstName,
	lastName,
	DalrevoIdentifier.FromGuid( VehicleRowGuid ),
	make,
	model,
	year,
	odometer,
	phones,
	null,
	null,
	Created,
	null,
	Rodate,
	Arrived,
	null,
	PayDate,
	Promised,
	null,
	null,
	null,
	CustNo.ToTextDalrevoIdentifier( false ),
	businessName,
	Email,
	DalrevoIdentifier.FromText( VehNo, false ),
	State,
	License,
	Vin
	);

	return converted;
}

/// <summary>
/// The parameter order must match the column order of the repair order query.
/// </summary>
public RepairOrdersRow(
Guid?			 rowGuid,
string 			 roNo,
string 			 milage,
string 			 mileageIn,
DateTime?		 rodate,
DateTime?		 created,
DateTime?		 arrived,
DateTime?		 promised,
DateTime?		 payDate,
string 			 status,
Guid?			 vehicleRowGuid,
string 			 vehNo,
string 			 make,
string 			 model,
string 			 year,
string 			 state,
string 			 license,
string 			 vin,
Guid?			 customerRowGuid,
string 			 custNo,
string 			 fname,
string 			 lname,
string 			 bname,
string 			 email,
string 			 ac1,
string 			 phone1,
string 			 ext1,
string 			 ac2,
string 			 phone2,
string 			 ext2,
string 			 ac3,
string 			 phone3,
string 			 ext3,
string 			 ac4,
string 			 phone4,
string 			 ext4,
string 			 ac5,
string 			 phone5,
string 			 ext5,
string 			 ac6,
string 			 phone6,
string 			 ext6
)
{
	RowGuid = rowGuid;
	RoNo = roNo;
	Milage = milage;
	MileageIn = mileageIn;
	Rodate = rodate;
	Created = created;
	Arrived = arrived;
	Promised = promised;
	PayDate = payDate;
	Status = status;
	VehicleRowGuid = vehicleRowGuid;
	VehNo = vehNo;
	Make = make;
	Model = model;
	Year = year;
	State = state;
	License = license;
	Vin = vin;
	CustomerRowGuid = customerRowGuid;
	CustNo = custNo;
	Fname = fname;
	Lname = lname;
	Bname = bname;
	Email = email;
	Ac1 = ac1;
	Phone1 = phone1; Ext1 = ext1;
	Ac2 = ac2;
	Phone2 = phone2; Ext2 = ext2;
	Ac3 = ac3;
	Phone3 = phone3; Ext3 = ext3;
	Ac4 = ac4;
	Phone4 = phone4; Ext4 = ext4;
	Ac5 = ac5;
	Phone5 = phone5; Ext5 = ext5;
	Ac6 = ac6;
	Phone6 = phone6; Ext6 = ext6;
}

public Guid?		RowGuid { get; }
public string 		RoNo { get; }
public string 		Milage { get; }
public string 		MileageIn { get; }
public DateTime?	Rodate { get; }
public DateTime?	Created { get; }
public DateTime?	Arrived { get; }
public DateTime?	Promised { get; }
public DateTime?	PayDate { get; }
public string 		Status { get; }
public Guid?		VehicleRowGuid { get; }
public string 		VehNo { get; }
public string 		Make { get; }
public string 		Model { get; }
public string 		Year { get; }
public string 		State { get; }
public string 		License { get; }
public string 		Vin { get; }
public Guid?		CustomerRowGuid { get; }
public string 		CustNo { get; }
public string 		Fname { get; }
public string 		Lname { get; }
public string 		Bname { get; }
public string 		Email { get; }
public string 		Ac1 { get; }
public string 		Phone1 { get; }
public string 		Ext1 { get; }
public string 		Ac2 { get; }
public string 		Phone2 { get; }
public string 		Ext2 { get; }
public string 		Ac3 { get; }
public string 		Phone3 { get; }
public string 		Ext3 { get; }
public string 		Ac4 { get; }
public string 		Phone4 { get; }
public string 		Ext4 { get; }
public string 		Ac5 { get; }
public string 		Phone5 { get; }
public string 		Ext5 { get; }
public string 		Ac6 { get; }
public string 		Phone6 { get; }
public string 		Ext6 { get; }

}

}
