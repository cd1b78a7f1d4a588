/*
 * Turns one MIMERIX Enterprise work-order row into the shared RepairOrder model.
 * ReadRepairOrders_Result_1Row fills the row by position from the second result set. ToRepairOrder
 * then adds the phones from the first result set, which the caller groups by customer id
 * beforehand, and converts the ids and the odometer reading into the model's types.
 */
using VelsaVel.Model;
using System.Collections.Generic;

namespace VelsaVel.Data.SqlServer.MimeRixEnterprise
{
	public class RepairOrders_Result_1Row
	{
		/// <summary>
		/// Phones are collected in this order: the customer's looked-up phones, then the work-order
		/// contact phone, then the customer's main phone from the Customers table.
		/// GetPresentCustomerPhones builds the final collection from that list.
		/// </summary>
		public RepairOrder ToRepairOrder( IReadOnlyDictionary<int, IReadOnlyList<PhoneNumber>> phonesByCustomerId )
		{
			// The explicit double-to-decimal cast throws OverflowException for NaN, infinity or
			// values beyond decimal's range; a reading of 45123.0 becomes 45123m.
			var odometerIn = (decimal) this.OdometerIn;

			// Get the phones.
			var phones = new List<PhoneNumber>();
			var customerPhones = phonesByCustomerId.TryGetValueOrEmpty( this.CustomerId );
			phones.AddRange( customerPhones );
			// The contact pair and the main-phone pair are added even when their raw values are
			// null; GetPresentCustomerPhones decides what is kept.
			phones.Add( VelsaVel.Model.PhoneNumber.FromNullableString( ContactName ,    ContactPhone  ) );
			phones.Add( VelsaVel.Model.PhoneNumber.FromNullableString( PhoneDescription, PhoneNumber ) );

			var rowGuid = WorkOrderId.ToDalrevoIdentifier();
			// This fixed prefix is passed as the second constructor argument, as each mapping here
			// does with its own source prefix.
			var database = "NapaEnterprise/";
			var roNo = this.WoNumber.ToDalrevoIdentifier();
			var status = Status;
			var custFirstName = FirstName;
			var custLastName = LastName;
			var vehMfg = Make;
			var vehModel = Model;
			var vehYear = Year;
			var vehMileageOut = odometerIn.ToVehicleOdometer();
			var phoneNumbers = phones.GetPresentCustomerPhones();
			var createdOn = CreatedOn;
			var scheduledOn = ScheduledOn;
			var arrivedOn = ArrivedOn;
			var deliveredOn = CompletedOn;
			var invoicedOn = InvoicedOn;
			var promisedOn = PromisedOn;

			// Customer and vehicle ids come from non-nullable int keys, so every work order yields
			// both identifiers; the query's inner joins already drop orders that lack either.
			var custRowGuid = CustomerId.ToDalrevoIdentifier();
			var custName = custFirstName;
			var custLastName2 = custLastName;
			var custCompanyName = CompanyName;
			var custEmailAddress = PrimaryEmail;

			var vehRowGuid = VehicleId.ToDalrevoIdentifier();
			var vehMfg2 = vehMfg;
			var vehModel2 = vehModel;
			var vehYear2 = vehYear;
			var vehLicenseState = LicenseState;
			var vehLicenseTag = LicenseTag;
			var vehVin = Vin;

			// Arguments are positional: createdOn is slot 16, and scheduledOn, arrivedOn,
			// deliveredOn, invoicedOn and promisedOn are slots 18 to 22. The literal nulls fill
			// slots this source does not supply.
			return new RepairOrder(
				rowGuid,
				database,
				roNo,
				status,
				custRowGuid,
				custName,
				custLastName2,
				vehRowGuid,
				vehMfg2,
				vehModel2,
				vehYear2,
				vehMileageOut,
				phoneNumbers,
				null,
				null,
				createdOn,
				null,
				scheduledOn,
				arrivedOn,
				deliveredOn,
				invoicedOn,
				promisedOn,
				null,
				null,
				null,
				null,
				custCompanyName,
				custEmailAddress,
				null,
				vehLicenseState,
				vehLicenseTag,
				vehVin );
		}

		/// <summary>
		/// Parameter order matches the column indexes 0 through 27 used by
		/// ReadRepairOrders_Result_1Row.
		/// </summary>
		public RepairOrders_Result_1Row( int workOrderId, int woNumber, string status, System.DateTime? arrivedOn, System.DateTime? canceledOn, System.DateTime? completedOn, System.DateTime createdOn, System.DateTime? invoicedOn, System.DateTime? originalPrintDate, System.DateTime? promisedOn, System.DateTime? scheduledOn, int customerId, string companyName, string firstName, string lastName, string primaryEmail, int vehicleId, string make, string model, int? year, string licenseState, string licenseTag, string vin, double odometerIn, string contactName, string contactPhone, string phoneDescription, string phoneNumber )
		{
			this.WorkOrderId = workOrderId;
			this.WoNumber = woNumber;
			this.Status = status;
			this.ArrivedOn = arrivedOn;
			this.CanceledOn = canceledOn;
			this.CompletedOn = completedOn;
			this.CreatedOn = createdOn;
			this.InvoicedOn = invoicedOn;
			this.OriginalPrintDate = originalPrintDate;
			this.PromisedOn = promisedOn;
			this.ScheduledOn = scheduledOn;
			this.CustomerId = customerId;
			this.CompanyName = companyName;
			this.FirstName = firstName;
			this.LastName = lastName;
			this.PrimaryEmail = primaryEmail;
			this.VehicleId = vehicleId;
			this.Make = make;
			this.Model = model;
			this.Year = year;
			this.LicenseState = licenseState;
			this.LicenseTag = licenseTag;
			this.Vin = vin;
			this.OdometerIn = odometerIn;
			this.ContactName = contactName;
			this.ContactPhone = contactPhone;
			this.PhoneDescription = phoneDescription;
			this.PhoneNumber = phoneNumber;
		}

		public int WorkOrderId { get; }
		public int WoNumber { get; }
		public string Status { get; }
		public System.DateTime? ArrivedOn { get; }
		public System.DateTime? CanceledOn { get; }
		public System.DateTime? CompletedOn { get; }
		public System.DateTime CreatedOn { get; }
		public System.DateTime? InvoicedOn { get; }
		public System.DateTime? OriginalPrintDate { get; }
		public System.DateTime? PromisedOn { get; }
		public System.DateTime? ScheduledOn { get; }
		public int CustomerId { get; }
		public string CompanyName { get; }
		public string FirstName { get; }
		public string LastName { get; }
		public string PrimaryEmail { get; }
		public int VehicleId { get; }
		public string Make { get; }
		public string Model { get; }
		public int? Year { get; }
		public string LicenseState { get; }
		public string LicenseTag { get; }
		public string Vin { get; }
		public double OdometerIn { get; }
		public string ContactName { get; }
		public string ContactPhone { get; }
		public string PhoneDescription { get; }
		public string PhoneNumber { get; }
	}
}
