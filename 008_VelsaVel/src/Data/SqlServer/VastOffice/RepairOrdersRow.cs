/*
 * Holds one estimate row, with customer, vehicle and status columns and phone numbers split into
 * pieces, and converts it into RepairOrder. The constructor stores each column in a get-only
 * property. ToRepairOrder joins each phone's area code, three-digit and four-digit pieces with
 * PhoneNumber.Concat and keeps the extension apart. It then normalises the status, customer and
 * vehicle identifiers before building the model.
 */
using VelsaVel.Model;
using System;

namespace VelsaVel.Data.SqlServer.VastOffice;

public class RepairOrdersRow
{
	public RepairOrder ToRepairOrder()
	{
		// There are three fixed slots, labelled Day, Night and Other, each built from four
		// columns. The slots are filtered by GetPresentCustomerPhones only after all three have
		// been built.
		PhoneNumber[] customerPhones = new PhoneNumber []
		{
			PhoneNumber.FromNullableString( "Day",   PhoneNumber.Concat( this.DayAreaCode,   this.DayThree,   this.DayFour   ), this.DayExtension   ),
			PhoneNumber.FromNullableString( "Night", PhoneNumber.Concat( this.NightAreaCode, this.NightThree, this.NightFour ), this.NightExtension ),
			PhoneNumber.FromNullableString( "Other", PhoneNumber.Concat( this.OtherAreaCode, this.OtherThree, this.OtherFour ), this.OtherExtension )
		};
		// EstimateNumber serves as both primary key and repair-order number. A null Status becomes
		// an empty string. CustomerNumber is text, so it goes through FromText. CarNumber is a
		// double that is floored and then clamped at zero: 12.7 gives 12, and -3.2 floors to -4
		// and then gives 0. CarYear is converted with ToVehicleModelYear. Datestamp becomes the
		// created date and BringupDate the arrival date.
		return new RepairOrder
		(
			primaryKey   : this.EstimateNumber.ToDalrevoIdentifier(),
			primaryKeyPrefix : "Vast/", // NOTE: "Vast" is a kind of identifier for the Repo. The "/" at the end is needed so the reconstructed URL has a "/" after "Vast"!
			repairOrderNumber : this.EstimateNumber.ToDalrevoIdentifier(),
			status       : this.Status ?? String.Empty,
			
			customerId         : VelsaVel.Model.DalrevoIdentifier.FromText( this.CustomerNumber ),
			customerFirstName  : this.FirstName,
			customerLastName   : this.LastName,
			vehicleId          : DalrevoIdentifier.FromNumber( Math.Max( 0, (int)Math.Floor( this.CarNumber ) ) ),
			vehicleMake        : this.Make,
			vehicleModel       : this.Model,
			vehicleYear        : this.CarYear.ToVehicleModelYear(),
			vehicleMileage     : this.MileageIn,
			customerPhones     : customerPhones.GetPresentCustomerPhones(),

			dateCreated        : this.Datestamp,
			dateArrived        : this.BringupDate,

			customerEmail      : this.Emailaddress,

			vehiclePlateIssuer         : this.LicState,
			vehiclePlate               : this.LicNumber,
			vehicleVin                 : this.VinNumber
		);
	}

	#region Constructor

	/// <summary>
	/// Values are stored as given, with no checks. The many phone pieces are kept separate so that
	/// ToRepairOrder can join them.
	/// </summary>
	public RepairOrdersRow(int estimateNumber, string? customerNumber, double carNumber, DateTime? datestamp, DateTime? bringupDate, string? firstName, string? lastName, string? emailaddress, string? make, string? model, short? carYear, string? licNumber, string? licState, string? vinNumber, int? mileageIn, string? status, string? waitingStatus, string? estimateStatus, string? dayAreaCode, string? dayThree, string? dayFour, string? dayExtension, string? nightAreaCode, string? nightThree, string? nightFour, string? nightExtension, string? otherAreaCode, string? otherThree, string? otherFour, string? otherExtension)
	{
		EstimateNumber   = estimateNumber;
		CustomerNumber   = customerNumber;
		CarNumber        = carNumber;
		Datestamp        = datestamp;
		BringupDate      = bringupDate;
		FirstName        = firstName;
		LastName         = lastName;
		Emailaddress     = emailaddress;
		Make             = make;
		Model            = model;
		CarYear          = carYear;
		LicNumber        = licNumber;
		LicState         = licState;
		VinNumber        = vinNumber;
		MileageIn        = mileageIn;
		Status           = status;
		WaitingStatus    = waitingStatus;
		EstimateStatus   = estimateStatus;
		DayAreaCode      = dayAreaCode;
		DayThree         = dayThree;
		DayFour          = dayFour;
		DayExtension     = dayExtension;
		NightAreaCode    = nightAreaCode;
		NightThree       = nightThree;
		NightFour        = nightFour;
		NightExtension   = nightExtension;
		OtherAreaCode    = otherAreaCode;
		OtherThree       = otherThree;
		OtherFour        = otherFour;
		OtherExtension   = otherExtension;
	}

	#endregion

	#region Public properties

	/// <summary>
	/// Every property is read-only after construction.
	/// </summary>
	public int       EstimateNumber   { get; }
	public string?   CustomerNumber   { get; }
	public double    CarNumber        { get; }
	public DateTime? Datestamp        { get; }
	public DateTime? BringupDate      { get; }
	public string?   FirstName        { get; }
	public string?   LastName         { get; }
	public string?   Emailaddress     { get; }
	public string?   Make             { get; }
	public string?   Model            { get; }
	public short?    CarYear          { get; }
	public string?   LicNumber        { get; }
	public string?   LicState         { get; }
	public string?   VinNumber        { get; }
	public int?      MileageIn        { get; }
	public string?   Status           { get; }
	public string?   WaitingStatus    { get; }
	public string?   EstimateStatus   { get; }
	public string?   DayAreaCode      { get; }
	public string?   DayThree         { get; }
	public string?   DayFour          { get; }
	public string?   DayExtension     { get; }
	public string?   NightAreaCode    { get; }
	public string?   NightThree       { get; }
	public string?   NightFour        { get; }
	public string?   NightExtension   { get; }
	public string?   OtherAreaCode    { get; }
	public string?   OtherThree       { get; }
	public string?   OtherFour        { get; }
	public string?   OtherExtension   { get; }

	#endregion
}
