/*
 * Carries one MaxxTraxx repair-order result row and maps it onto the shared RepairOrder model.
 * ToRepairOrder combines the row with phone numbers the caller has already grouped by customer id,
 * turns the Clarion appointment date and time into one DateTime through MaxxTraxxDateTimeUtility,
 * and keeps the larger of the two mileage columns.
 */
using VelsaVel.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VelsaVel.Data.SqlServer.MaxxTraxx;

using static ValueExtensions;
using static MaxxTraxxDateTimeUtility;

// Properties are defined in column index order.
public class RepairOrders_0_Row
{
	/// <summary>
	/// Stores every value as given; nothing is checked, trimmed or defaulted here.
	/// </summary>
	public RepairOrders_0_Row(
		int scheduleId,
		string invNum,
		int? appointmentDate,
		int? appointmentTime,
		string status,
		int? customerId,
		string firstName,
		string lastName,
		string companyName,
		string email,
		int? vehicleId,
		string make,
		string model,
		int? year,
		string license,
		string vin,
		int? mileage,
		int? startingMileage)
	{
		ScheduleId = scheduleId;
		InvNum = invNum;
		AppointmentDate = appointmentDate;
		AppointmentTime = appointmentTime;
		Status = status;
		CustomerId = customerId;
		FirstName = firstName;
		LastName = lastName;
		CompanyName = companyName;
		Email = email;
		VehicleId = vehicleId;
		Make = make;
		Model = model;
		Year = year;
		License = license;
		Vin = vin;
		Mileage = mileage;
		StartingMileage = startingMileage;
	}

	public int ScheduleId { get; }
	public string InvNum { get; }
	public int? AppointmentDate { get; }           // assumed to be Clarion date
	public int? AppointmentTime { get; }           // assumed to be Clarion time
	public string Status { get; }
	public int? CustomerId { get; }
	public string FirstName { get; }
	public string LastName { get; }
	public string CompanyName { get; }
	public string Email { get; }
	public int? VehicleId { get; }
	public string Make { get; }
	public string Model { get; }
	public int? Year { get; }
	public string License { get; }
	public string Vin { get; }
	public int? Mileage { get; }
	public int? StartingMileage { get; }

	/// <summary>
	/// Identifiers pass through ToDalrevoIdentifier with a MaxxTraxx/ prefix, and a null CustomerId
	/// is looked up in the phone map as 0. The appointment is null when date or time is null;
	/// otherwise, for example, date 1 and time 360001 give the epoch plus one day and (360001 - 1)
	/// / 100 = 3600 seconds.
	/// </summary>
	public RepairOrder ToRepairOrder(IReadOnlyDictionary<int, IReadOnlyList<PhoneNumber>> phonesByCustomerId)
	{
		// An empty dictionary is accepted; only null is rejected.
		if (phonesByCustomerId is null) throw new ArgumentNullException(nameof(phonesByCustomerId));

		// Enumerable.Max skips nulls: 52000 and 50000 give 52000, null and 50000 give 50000, and
		// two nulls give null.
		int?[] mileages = [Mileage, StartingMileage];

		// The dalrevoId comes from ScheduleId, so each appointment row yields its own repair
		// order.
		var dalrevoOrder = new RepairOrder(
			primaryKey: ScheduleId.ToDalrevoIdentifier(),
			primaryKeyPrefix: "MaxxTraxx/",
			repairOrderNumber: InvNum.ToTextDalrevoIdentifier(),
			status: Status,
			customerId: CustomerId.ToDalrevoIdentifier(),
			FirstName,
			LastName,
			vehicleId: VehicleId.ToDalrevoIdentifier(),
			vehicleMake: Make,
			vehicleModel: Model,
			vehicleYear: Year,
			vehicleMileage: mileages.Max(),
			customerPhones: phonesByCustomerId.TryGetValueOrEmpty(CustomerId.GetValueOrDefault()),
			dateAppointment: GetDateTimeFromMaxxTraxxDateTime(AppointmentDate, AppointmentTime),
			customerBusiness: CompanyName,
			customerEmail: Email,
			vehiclePlate: License,
			vehicleVin: Vin
		);

		return dalrevoOrder;
	}
}
