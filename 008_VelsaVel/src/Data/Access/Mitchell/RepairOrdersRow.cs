/*
 * Holds one row of the repair orders query, with one property per selected column, and converts it
 * into the RepairOrder model. The data source supplies the customer's phones and the hours row
 * found by Lineno; this class only maps and combines values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Meldanor.Utility;
using VelsaVel.Model;


namespace VelsaVel.Data.Access.Mitchell
{
	/// <summary>
	/// Object representing the results of the repair orders query.
	/// </summary>
	public class RepairOrdersRow
	{
		/// <summary>
		/// The primary key comes from Lineno with the prefix MITACC/, the repair order number from
		/// Recno and the status from Type. Mileage is the largest of the four odometer readings.
		/// Max over int? skips nulls, so OdomIn 52000, OdomOut null, Odometer1 51800 and Odometer2
		/// null give 52000, and all null gives null. Hours stay null when no hours row is passed,
		/// and the created date is always null. Due, appointment, arrival and finish dates pass
		/// through IgnoreOldValues.
		/// </summary>
		public RepairOrder ToRepairOrder( IReadOnlyList<PhoneNumber> customerPhones, RepairOrderHoursRow hoursRowOrNull ) =>
			new RepairOrder(
				primaryKey: Lineno.ToDalrevoIdentifier(),
				primaryKeyPrefix: "MITACC/",

				repairOrderNumber: Recno.ToDalrevoIdentifier(),
				status: Type,
				customerId: CustId.ToDalrevoIdentifier(),
				customerFirstName: FirstName,
				customerLastName: LastName,
				customerBusiness: Company,
				vehicleId: VehicleId.ToDalrevoIdentifier(),
				vehicleMake: Make,
				vehicleModel: Model,
				vehicleYear: Year.ToVehicleModelYear(),
				vehicleMileage: new[] { OdomIn, OdomOut, Odometer1, Odometer2 }.Max(),
				customerPhones: customerPhones,
				customerEmail: EmailAddress,
				timeActualHours: hoursRowOrNull?.SumHoursActual.ToDecimal(),
				timeBilledHours: hoursRowOrNull?.SumHoursCharged.ToDecimal(),
				dateCreated: null,
				dateDue: Promised.IgnoreOldValues(),
				dateAppointment: Sched.IgnoreOldValues(),
				dateArrived: Timein.IgnoreOldValues(),
				dateFinished: Timeout.IgnoreOldValues(),
				vehiclePlate: License,
				vehicleVin: Vin
			);


		public RepairOrdersRow( int? lineno, int? recno, string type, int? odomIn, int? odomOut, DateTime? sched, DateTime? promised, DateTime? timein, DateTime? timeout, DateTime? dateposted, DateTime? printedDate, int? custId, string firstName, string lastName, string company, string emailAddress, int? vehicleId, string make, string model, string year, string license, string vin, int? odometer1, int? odometer2 )
		{
			Lineno = lineno;
			Recno = recno;
			Type = type;
			OdomIn = odomIn;
			OdomOut = odomOut;
			Sched = sched;
			Promised = promised;
			Timein = timein;
			Timeout = timeout;
			Dateposted = dateposted;
			PrintedDate = printedDate;
			CustId = custId;
			FirstName = firstName;
			LastName = lastName;
			Company = company;
			EmailAddress = emailAddress;
			VehicleId = vehicleId;
			Make = make;
			Model = model;
			Year = year;
			License = license;
			Vin = vin;
			Odometer1 = odometer1;
			Odometer2 = odometer2;
		}


		/// <summary>
		/// Key of the repair order in Status, and also the workid that links it to its hours row.
		/// </summary>
		public int?      Lineno        { get; }
		public int?      Recno         { get; }
		public string    Type          { get; }
		/// <summary>
		/// OdomIn and OdomOut come from the Status row, and Odometer1 and Odometer2 from the
		/// Vehicle row; all four feed the mileage maximum.
		/// </summary>
		public int?      OdomIn        { get; }
		public int?      OdomOut       { get; }
		public DateTime? Sched         { get; }
		public DateTime? Promised      { get; }
		public DateTime? Timein        { get; }
		public DateTime? Timeout       { get; }
		public DateTime? Dateposted    { get; }
		public DateTime? PrintedDate   { get; }
		public int?      CustId        { get; }
		public string    FirstName     { get; }
		public string    LastName      { get; }
		public string    Company       { get; }
		public string    EmailAddress  { get; }
		public int?      VehicleId     { get; }
		public string    Make          { get; }
		public string    Model         { get; }
		public string    Year          { get; }
		public string    License       { get; }
		public string    Vin           { get; }
		public int?      Odometer1     { get; }
		public int?      Odometer2     { get; }
	}
}
