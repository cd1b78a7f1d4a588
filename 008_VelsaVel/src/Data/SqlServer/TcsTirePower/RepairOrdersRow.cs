/*
 * Holds one repair-order row of transaction, person and vehicle columns and turns it into the
 * shared RepairOrder model. The constructor stores each column in a get-only property, so a row
 * cannot change after it is built. ToRepairOrder then reads those properties, moves the last name
 * into the business field when the first name is blank, gathers two labelled phone numbers and
 * passes everything to RepairOrder by named arguments.
 */
using VelsaVel.Model;
using System;

namespace VelsaVel.Data.SqlServer.TcsTirePower;

public class RepairOrdersRow
{
	/// <summary>
	/// The name rule runs only when the first name is null or whitespace and the last name has
	/// text. For example, first " " and last "Acme Tires" become first " ", last null and business
	/// "Acme Tires". The first name itself is never cleared. The two phone entries keep their
	/// labels, and the array goes through GetPresentCustomerPhones before it reaches the model.
	/// </summary>
	public RepairOrder ToRepairOrder()
	{
		String? firstName = this.PeoFirstname;
		String
		?   lastName  = this.PeoLastname;
		String
		?   aka       = null;

		// Handle mixup: if $First is empty then $Last is treated as $Aka:
		if( String.IsNullOrWhiteSpace( firstName ) && !String.IsNullOrWhiteSpace( lastName ) )
		{
			aka = lastName;
			lastName  = null;
		}

		PhoneNumber[] customerPhones = new PhoneNumber[]
		{
			PhoneNumber.FromNullableString( "Phone 1", this.PeoPhone1 ),
			PhoneNumber.FromNullableString( "Phone 2", this.PeoPhone2 )
		};

		// TraTransid feeds both primaryKey and repairOrderNumber, so the key and the order number
		// are always the same identifier. Nullable columns are passed on unchanged.
		return new RepairOrder(
			primaryKey       : this.TraTransid.ToDalrevoIdentifier(),
			primaryKeyPrefix : "TcsTirePower/", // NOTE: "TcsTirePower" is a kind of identifier for the Repo. The "/" at the end is needed so the reconstructed URL has a "/" after "TcsTirePower"!
			repairOrderNumber: this.TraTransid.ToDalrevoIdentifier(),
			status           : this.TtyDesc, // Can't use the status code. TtyDesc is a human-readable value.
			customerId       : this.TraPeopleid.ToDalrevoIdentifier(),
			vehicleId        : this.AutAutoid.ToDalrevoIdentifier(),
			customerFirstName: firstName,
			customerLastName : lastName,
			customerBusiness : aka,
			vehicleMake      : this.AutFmkdesc,
			vehicleModel     : this.AutFmddesc,
			vehicleYear      : this.AutFyrdesc,
			vehicleMileage   : this.TraMileagein,
			customerPhones   : customerPhones.GetPresentCustomerPhones(),
			invoiceNumber    : this.TraCustinvoice.ToDalrevoIdentifier(),
			dateCreated      : this.TraDateandtime,
			customerEmail    : this.PeoEmail,
			vehiclePlate     : this.AutLicensenum,
			vehicleVin       : this.AutVinNumber
		);
	}

	#region Query /Constructor

	/// <summary>
	/// Arguments are stored exactly as given, with no checks, so nulls reach ToRepairOrder as they
	/// are. Keep the parameter order in step with any code that builds rows by position.
	/// </summary>
	public RepairOrdersRow(Int32 traTransid, Int32? traCustinvoice, DateTime traDateandtime, Int32 traTranstype, String? ttyDesc, Int32 traPeopleid, String? peoFirstname, String? peoLastname, String? peoEmail, String? peoPhone1, String? peoPhone2, Int32? traAutoid, Int32? autAutoid, String? autFmkdesc, String? autFmddesc, Int32? autFyrdesc, String? autLicensenum, String? autVinNumber, Int32? traMileagein)
	{
		TraTransid      = traTransid;
		TraCustinvoice  = traCustinvoice;
		TraDateandtime  = traDateandtime;
		TraTranstype    = traTranstype;
		TtyDesc         = ttyDesc;
		TraPeopleid     = traPeopleid;
		PeoFirstname    = peoFirstname;
		PeoLastname     = peoLastname;
		PeoEmail        = peoEmail;
		PeoPhone1       = peoPhone1;
		PeoPhone2       = peoPhone2;
		TraAutoid       = traAutoid;
		AutAutoid       = autAutoid;
		AutFmkdesc      = autFmkdesc;
		AutFmddesc      = autFmddesc;
		AutFyrdesc      = autFyrdesc;
		AutLicensenum   = autLicensenum;
		AutVinNumber    = autVinNumber;
		TraMileagein    = traMileagein;
	}

	#endregion

	#region Public properties

	/// <summary>
	/// Every property is set only by the constructor.
	/// </summary>
	public Int32     TraTransid      { get; }
	public Int32?    TraCustinvoice  { get; }
	public DateTime  TraDateandtime  { get; }
	public Int32     TraTranstype    { get; }
	public String?   TtyDesc         { get; }
	public Int32     TraPeopleid     { get; }
	public String?   PeoFirstname    { get; }
	public String?   PeoLastname     { get; }
	public String?   PeoEmail        { get; }
	public String?   PeoPhone1       { get; }
	public String?   PeoPhone2       { get; }
	public Int32?    TraAutoid       { get; }
	public Int32?    AutAutoid       { get; }
	public String?   AutFmkdesc      { get; }
	public String?   AutFmddesc      { get; }
	public Int32?    AutFyrdesc      { get; }
	public String?   AutLicensenum   { get; }
	public String?   AutVinNumber    { get; }
	public Int32?    TraMileagein    { get; }

	#endregion
}
