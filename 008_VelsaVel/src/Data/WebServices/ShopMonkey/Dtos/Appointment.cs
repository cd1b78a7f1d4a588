/*
 * Describes appointment records as Newtonsoft.Json reads them, binding each JSON property to a C#
 * property by its JsonProperty name. An Appointment carries scalar fields, the raw meta object and
 * nested customer, order, vehicle and technician objects, so one response is read into a single
 * object graph. Technician is the element type of the Technicians list.
 */
namespace VelsaVel.Data.WebServices.ShopMonkey.Dtos
{
	using System;
	using System.Collections.Generic;
	using Newtonsoft.Json;
	using Newtonsoft.Json.Linq;
	using ShopMonkey.Types;

	public class Appointment : BaseDto
	{
		[JsonProperty("id")]
		public string Id { get; set; }

		/// <summary>
		/// Kept as an untyped JObject, so meta content of any shape is read without a matching
		/// class.
		/// </summary>
		[JsonProperty("meta")]
		public JObject Meta { get; set; }

		/// <summary>
		/// Non-nullable, so a response without createdDate leaves DateTime's default value here,
		/// while the nullable dates below stay null instead.
		/// </summary>
		[JsonProperty("createdDate")]
		public DateTime CreatedDate { get; set; }

		[JsonProperty("updatedDate")]
		public DateTime? UpdatedDate { get; set; }

		[JsonProperty("companyId")]
		public string CompanyId { get; set; }

		[JsonProperty("name")]
		public string Name { get; set; }

		[JsonProperty("startDate")]
		public DateTime? StartDate { get; set; }

		[JsonProperty("endDate")]
		public DateTime? EndDate { get; set; }

		/// <summary>
		/// The rruleset text is stored exactly as received; nothing in this class parses it.
		/// </summary>
		[JsonProperty("rruleset")]
		public string RuleSet { get; set; }

		[JsonProperty("customerId")]
		public string CustomerId { get; set; }

		[JsonProperty("note")]
		public string Note { get; set; }

		[JsonProperty("vehicleId")]
		public string? VehicleId { get; set; }

		[JsonProperty("orderId")]
		public string? OrderId { get; set; }

		[JsonProperty("color")]
		public string Color { get; set; }

		/// <summary>
		/// These flags are plain bool, so any flag missing from the JSON reads as false.
		/// </summary>
		[JsonProperty("useEmail")]
		public bool UseEmail { get; set; }

		[JsonProperty("useSMS")]
		public bool UseSms { get; set; }

		[JsonProperty("sendConfirmation")]
		public bool SendConfirmation { get; set; }

		[JsonProperty("sendReminder")]
		public bool SendReminder { get; set; }

		[JsonProperty("cancelationNote")]
		public string CancelationNote { get; set; }

		[JsonProperty("pendingConfirmation")]
		public bool PendingConfirmation { get; set; }

		[JsonProperty("confirmed")]
		public bool Confirmed { get; set; }

		[JsonProperty("allDay")]
		public bool AllDay { get; set; }

		[JsonProperty("removedFromRecurrency")]
		public bool RemovedFromRecurrency { get; set; }

		[JsonProperty("customerEmailId")]
		public string CustomerEmailId { get; set; }

		[JsonProperty("customerPhoneNumberId")]
		public string CustomerPhoneNumberId { get; set; }

		[JsonProperty("locationId")]
		public string LocationId { get; set; }

		[JsonProperty("customer")]
		public SMCustomer Customer { get; set; }

		[JsonProperty("order")]
		public SMRepairOrder Order { get; set; }

		[JsonProperty("vehicle")]
		public SMVehicle Vehicle { get; set; }

		/// <summary>
		/// Null when the response omits technicians, so callers must check it before iterating.
		/// </summary>
		[JsonProperty("technicians")]
		public List<Technician>? Technicians { get; set; }
	}

	public class Technician : BaseDto
	{
		/// <summary>
		/// The JSON id is exposed under the name TechnicianId.
		/// </summary>
		[JsonProperty("id")]
		public string TechnicianId { get; set; }

		[JsonProperty("createdDate")]
		public DateTime CreatedDate { get; set; }

		[JsonProperty("updatedDate")]
		public DateTime? UpdatedDate { get; set; }

		[JsonProperty("companyId")]
		public SMCompanyId CompanyId { get; set; }

		[JsonProperty("locationId")]
		public SMLocationId? LocationId { get; set; }

		[JsonProperty("firstName")]
		public string FirstName { get; set; }

		[JsonProperty("lastName")]
		public string LastName { get; set; }

		[JsonProperty("calendarColor")]
		public string CalendarColor { get; set; }
	}
}
