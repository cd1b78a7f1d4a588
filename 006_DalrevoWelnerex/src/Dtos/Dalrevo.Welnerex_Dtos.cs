/*
 * Defines immutable Newtonsoft.Json data-transfer objects for note lists, note receipts and shop
 * database context. Each one is built through a [JsonConstructor] whose parameters are bound by
 * their JSON property names. Constructors check the required shape when the object is
 * deserialized: a required string or list that is absent or null throws ArgumentNullException, and
 * a list that holds any null entry throws ArgumentException, while optional members default to
 * null. Objects nest by reference: a notes list holds notes of each kind, a vehicle note may carry
 * a ROWriter block, and a context may carry ROWriter fields, users and status values. Every class
 * keeps a settable ExtensionData dictionary so JSON keys it does not model survive a
 * read-and-write cycle, and a few [JsonIgnore] properties derive values from stored data without
 * being serialized.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dalrevo.Welnerex.Dtos
{
	/// <summary>
	/// Groups notes into three lists by kind. All three lists must be non-null and may be empty,
	/// and none may contain a null element, so readers can iterate them without null checks.
	/// </summary>
	public sealed class WelnerexNotesList_DownDto
	{
		/// <summary>
		/// Newtonsoft.Json calls this constructor and matches each parameter to the JSON key in its
		/// JsonProperty attribute. A key missing from the payload arrives as the parameter type's
		/// default, which is null for these lists, so the null checks below also reject missing
		/// keys.
		/// </summary>
		[Newtonsoft.Json.JsonConstructorAttribute]
		public WelnerexNotesList_DownDto
		(
			[Newtonsoft.Json.JsonPropertyAttribute("workOrderNotes")] System.Collections.Generic.IReadOnlyList<WelnerexWorkOrderNote_DownDto> workOrderNotes, 
			[Newtonsoft.Json.JsonPropertyAttribute("customerNotes")] System.Collections.Generic.IReadOnlyList<WelnerexCustomerNote_DownDto> customerNotes, 
			[Newtonsoft.Json.JsonPropertyAttribute("vehicleNotes")] System.Collections.Generic.IReadOnlyList<WelnerexVehicleNote_DownDto> vehicleNotes
		)
		{
			// Assignment and null check happen in one expression, so a null list throws before
			// later lists are looked at. The name string passed to the exception matches the
			// parameter, so the error points at the offending JSON key.
			WorkOrderNotes = workOrderNotes ?? throw new System.ArgumentNullException("workOrderNotes");
			CustomerNotes = customerNotes ?? throw new System.ArgumentNullException("customerNotes");
			VehicleNotes = vehicleNotes ?? throw new System.ArgumentNullException("vehicleNotes");
			// Element checks run only after all three lists have been assigned and are known to be
			// non-null. Any stops at the first null entry, so a list like [note, null, note] fails
			// on its second item, and an empty list always passes.
			if (System.Linq.Enumerable.Any<WelnerexWorkOrderNote_DownDto>((System.Collections.Generic.IEnumerable<WelnerexWorkOrderNote_DownDto>)workOrderNotes, (System.Func<WelnerexWorkOrderNote_DownDto, bool>)((WelnerexWorkOrderNote_DownDto i) => i == null)))
			{
				throw new System.ArgumentException("Collection cannot contain null entries, but at least 1 null was encountered in this parameter argument.", "workOrderNotes");
			}
			if (System.Linq.Enumerable.Any<WelnerexCustomerNote_DownDto>((System.Collections.Generic.IEnumerable<WelnerexCustomerNote_DownDto>)customerNotes, (System.Func<WelnerexCustomerNote_DownDto, bool>)((WelnerexCustomerNote_DownDto i) => i == null)))
			{
				throw new System.ArgumentException("Collection cannot contain null entries, but at least 1 null was encountered in this parameter argument.", "customerNotes");
			}
			if (System.Linq.Enumerable.Any<WelnerexVehicleNote_DownDto>((System.Collections.Generic.IEnumerable<WelnerexVehicleNote_DownDto>)vehicleNotes, (System.Func<WelnerexVehicleNote_DownDto, bool>)((WelnerexVehicleNote_DownDto i) => i == null)))
			{
				throw new System.ArgumentException("Collection cannot contain null entries, but at least 1 null was encountered in this parameter argument.", "vehicleNotes");
			}
		}

		/// <summary>
		/// Newtonsoft.Json collects every JSON key that no other property or constructor parameter
		/// claims into this dictionary and writes those keys back out when serializing, so
		/// unmodelled fields are carried through. It is the only settable member because the
		/// serializer assigns it after construction.
		/// </summary>
		[Newtonsoft.Json.JsonExtensionDataAttribute]
		public System.Collections.Generic.IDictionary<string, Newtonsoft.Json.Linq.JToken> ExtensionData
		{
			get;
			set;
		}

		/// <summary>
		/// Get-only: serialization reads these properties, but deserialization can fill them only
		/// through the constructor parameters above.
		/// </summary>
		[Newtonsoft.Json.JsonPropertyAttribute("workOrderNotes")]
		public System.Collections.Generic.IReadOnlyList<WelnerexWorkOrderNote_DownDto> WorkOrderNotes
		{
			get;
		}

		[Newtonsoft.Json.JsonPropertyAttribute("customerNotes")]
		public System.Collections.Generic.IReadOnlyList<WelnerexCustomerNote_DownDto> CustomerNotes
		{
			get;
		}

		[Newtonsoft.Json.JsonPropertyAttribute("vehicleNotes")]
		public System.Collections.Generic.IReadOnlyList<WelnerexVehicleNote_DownDto> VehicleNotes
		{
			get;
		}

		/// <summary>
		/// True when at least one of the three lists has an entry; for example, 0 work-order, 2
		/// customer and 0 vehicle notes gives true. Count never meets a null list because the
		/// constructor rejects null, and JsonIgnore keeps this derived flag out of the JSON.
		/// </summary>
		[Newtonsoft.Json.JsonIgnoreAttribute]
		public bool HasAny => this.WorkOrderNotes.Count > 0 || this.CustomerNotes.Count > 0 || this.VehicleNotes.Count > 0;

	}

	/// <summary>
	/// Holds one receipt list per note kind plus a LocalTime stamp. The three receipt lists follow
	/// the same non-null and no-null-entry rules as the notes list.
	/// </summary>
	public sealed class WelnerexNotesList_ReceiptsDto
	{
		[Newtonsoft.Json.JsonConstructorAttribute]
		public WelnerexNotesList_ReceiptsDto
		(
			[Newtonsoft.Json.JsonPropertyAttribute("localTime")] System.DateTimeOffset localTime, 
			[Newtonsoft.Json.JsonPropertyAttribute("workOrderNotesReceipts")] System.Collections.Generic.IReadOnlyList<WelnerexWorkOrderNote_ReceiptDto> workOrderNotesReceipts, 
			[Newtonsoft.Json.JsonPropertyAttribute("customerNotesReceipts")] System.Collections.Generic.IReadOnlyList<WelnerexCustomerNote_ReceiptDto> customerNotesReceipts, 
			[Newtonsoft.Json.JsonPropertyAttribute("vehicleNotesReceipts")] System.Collections.Generic.IReadOnlyList<WelnerexVehicleNote_ReceiptDto> vehicleNotesReceipts
		)
		{
			// LocalTime is a value type and is not validated, so a payload without localTime
			// yields default(DateTimeOffset) rather than an exception.
			LocalTime = localTime;
			WorkOrderNotesReceipts = workOrderNotesReceipts ?? throw new System.ArgumentNullException("workOrderNotesReceipts");
			CustomerNotesReceipts = customerNotesReceipts ?? throw new System.ArgumentNullException("customerNotesReceipts");
			VehicleNotesReceipts = vehicleNotesReceipts ?? throw new System.ArgumentNullException("vehicleNotesReceipts");
			// Same element scan as in the notes list, and it runs only after all three lists have
			// passed their null checks.
			if (System.Linq.Enumerable.Any<WelnerexWorkOrderNote_ReceiptDto>((System.Collections.Generic.IEnumerable<WelnerexWorkOrderNote_ReceiptDto>)workOrderNotesReceipts, (System.Func<WelnerexWorkOrderNote_ReceiptDto, bool>)((WelnerexWorkOrderNote_ReceiptDto i) => i == null)))
			{
				throw new System.ArgumentException("Collection cannot contain null entries, but at least 1 null was encountered in this parameter argument.", "workOrderNotesReceipts");
			}
			if (System.Linq.Enumerable.Any<WelnerexCustomerNote_ReceiptDto>((System.Collections.Generic.IEnumerable<WelnerexCustomerNote_ReceiptDto>)customerNotesReceipts, (System.Func<WelnerexCustomerNote_ReceiptDto, bool>)((WelnerexCustomerNote_ReceiptDto i) => i == null)))
			{
				throw new System.ArgumentException("Collection cannot contain null entries, but at least 1 null was encountered in this parameter argument.", "customerNotesReceipts");
			}
			if (System.Linq.Enumerable.Any<WelnerexVehicleNote_ReceiptDto>((System.Collections.Generic.IEnumerable<WelnerexVehicleNote_ReceiptDto>)vehicleNotesReceipts, (System.Func<WelnerexVehicleNote_ReceiptDto, bool>)((WelnerexVehicleNote_ReceiptDto i) => i == null)))
			{
				throw new System.ArgumentException("Collection cannot contain null entries, but at least 1 null was encountered in this parameter argument.", "vehicleNotesReceipts");
			}
		}

		[Newtonsoft.Json.JsonExtensionDataAttribute]
		public System.Collections.Generic.IDictionary<string, Newtonsoft.Json.Linq.JToken> ExtensionData
		{
			get;
			set;
		}

		[Newtonsoft.Json.JsonPropertyAttribute("localTime")]
		public System.DateTimeOffset LocalTime
		{
			get;
		}

		[Newtonsoft.Json.JsonPropertyAttribute("workOrderNotesReceipts")]
		public System.Collections.Generic.IReadOnlyList<WelnerexWorkOrderNote_ReceiptDto> WorkOrderNotesReceipts
		{
			get;
		}

		[Newtonsoft.Json.JsonPropertyAttribute("customerNotesReceipts")]
		public System.Collections.Generic.IReadOnlyList<WelnerexCustomerNote_ReceiptDto> CustomerNotesReceipts
		{
			get;
		}

		[Newtonsoft.Json.JsonPropertyAttribute("vehicleNotesReceipts")]
		public System.Collections.Generic.IReadOnlyList<WelnerexVehicleNote_ReceiptDto> VehicleNotesReceipts
		{
			get;
		}

	}

	/// <summary>
	/// Carries the ROWriter part of a shop database context: one required fields object and two
	/// required lists, users and workOrderStatus, whose elements must not be null.
	/// </summary>
	public sealed class WelnerexShopDbContext_ROWriter_UpDto
	{
		[Newtonsoft.Json.JsonConstructorAttribute]
		public WelnerexShopDbContext_ROWriter_UpDto
		(
			[Newtonsoft.Json.JsonPropertyAttribute("fields")] WelnerexShopDbFields_ROWriter_UpDto fields, 
			[Newtonsoft.Json.JsonPropertyAttribute("users")] System.Collections.Generic.IReadOnlyList<WelnerexUser_ROWriter_UpDto> users, 
			[Newtonsoft.Json.JsonPropertyAttribute("workOrderStatus")] System.Collections.Generic.IReadOnlyList<WelnerexWorkOrderStatusValue_ROWriter_UpDto> workOrderStatus
		)
		{
			// Only the fields object itself must be non-null; its own string members are not
			// checked by its constructor.
			Fields = fields ?? throw new System.ArgumentNullException("fields");
			Users = users ?? throw new System.ArgumentNullException("users");
			WorkOrderStatus = workOrderStatus ?? throw new System.ArgumentNullException("workOrderStatus");
			if (System.Linq.Enumerable.Any<WelnerexUser_ROWriter_UpDto>((System.Collections.Generic.IEnumerable<WelnerexUser_ROWriter_UpDto>)users, (System.Func<WelnerexUser_ROWriter_UpDto, bool>)((WelnerexUser_ROWriter_UpDto i) => i == null)))
			{
				throw new System.ArgumentException("Collection cannot contain null entries, but at least 1 null was encountered in this parameter argument.", "users");
			}
			if (System.Linq.Enumerable.Any<WelnerexWorkOrderStatusValue_ROWriter_UpDto>((System.Collections.Generic.IEnumerable<WelnerexWorkOrderStatusValue_ROWriter_UpDto>)workOrderStatus, (System.Func<WelnerexWorkOrderStatusValue_ROWriter_UpDto, bool>)((WelnerexWorkOrderStatusValue_ROWriter_UpDto i) => i == null)))
			{
				throw new System.ArgumentException("Collection cannot contain null entries, but at least 1 null was encountered in this parameter argument.", "workOrderStatus");
			}
		}

		[Newtonsoft.Json.JsonExtensionDataAttribute]
		public System.Collections.Generic.IDictionary<string, Newtonsoft.Json.Linq.JToken> ExtensionData
		{
			get;
			set;
		}

		[Newtonsoft.Json.JsonPropertyAttribute("fields")]
		public WelnerexShopDbFields_ROWriter_UpDto Fields
		{
			get;
		}

		[Newtonsoft.Json.JsonPropertyAttribute("users")]
		public System.Collections.Generic.IReadOnlyList<WelnerexUser_ROWriter_UpDto> Users
		{
			get;
		}

		[Newtonsoft.Json.JsonPropertyAttribute("workOrderStatus")]
		public System.Collections.Generic.IReadOnlyList<WelnerexWorkOrderStatusValue_ROWriter_UpDto> WorkOrderStatus
		{
			get;
		}

	}

	/// <summary>
	/// Top-level context wrapper. LocalTime is always present as a value, while FromROWriter is
	/// optional and stays null when the payload omits it, so readers have to test it before use.
	/// </summary>
	public sealed class WelnerexShopDbContext_UpDto
	{
		[Newtonsoft.Json.JsonConstructorAttribute]
		public WelnerexShopDbContext_UpDto
		(
			[Newtonsoft.Json.JsonPropertyAttribute("localTime")] System.DateTimeOffset localTime, 
			[Newtonsoft.Json.JsonPropertyAttribute("fromROWriter")] WelnerexShopDbContext_ROWriter_UpDto fromROWriter = null
		)
		{
			LocalTime = localTime;
			// No null check here, unlike the required members inside the nested ROWriter object.
			FromROWriter = fromROWriter;
		}

		[Newtonsoft.Json.JsonExtensionDataAttribute]
		public System.Collections.Generic.IDictionary<string, Newtonsoft.Json.Linq.JToken> ExtensionData
		{
			get;
			set;
		}

		[Newtonsoft.Json.JsonPropertyAttribute("localTime")]
		public System.DateTimeOffset LocalTime
		{
			get;
		}

		[Newtonsoft.Json.JsonPropertyAttribute("fromROWriter")]
		public WelnerexShopDbContext_ROWriter_UpDto FromROWriter
		{
			get;
		}

	}

	/// <summary>
	/// A flat set of string settings plus two booleans, none of them checked, so any string may be
	/// null. Three mileage flags are derived from single characters of OptionsString at fixed
	/// positions.
	/// </summary>
	public sealed class WelnerexShopDbFields_ROWriter_UpDto
	{
		[Newtonsoft.Json.JsonConstructorAttribute]
		public WelnerexShopDbFields_ROWriter_UpDto
		(
			[Newtonsoft.Json.JsonPropertyAttribute("phone1")] string phone1, 
			[Newtonsoft.Json.JsonPropertyAttribute("phone2")] string phone2, 
			[Newtonsoft.Json.JsonPropertyAttribute("phone3")] string phone3, 
			[Newtonsoft.Json.JsonPropertyAttribute("phone4")] string phone4, 
			[Newtonsoft.Json.JsonPropertyAttribute("phone5")] string phone5, 
			[Newtonsoft.Json.JsonPropertyAttribute("phone6")] string phone6, 
			[Newtonsoft.Json.JsonPropertyAttribute("email1")] string email1, 
			[Newtonsoft.Json.JsonPropertyAttribute("email2")] string email2, 
			[Newtonsoft.Json.JsonPropertyAttribute("email3")] string email3, 
			[Newtonsoft.Json.JsonPropertyAttribute("vehicle")] string vehicle, 
			[Newtonsoft.Json.JsonPropertyAttribute("year")] string year, 
			[Newtonsoft.Json.JsonPropertyAttribute("make")] string make, 
			[Newtonsoft.Json.JsonPropertyAttribute("model")] string model, 
			[Newtonsoft.Json.JsonPropertyAttribute("license")] string license, 
			[Newtonsoft.Json.JsonPropertyAttribute("vin")] string vin, 
			[Newtonsoft.Json.JsonPropertyAttribute("engine")] string engine, 
			[Newtonsoft.Json.JsonPropertyAttribute("trans")] string trans, 
			[Newtonsoft.Json.JsonPropertyAttribute("mileage")] string mileage, 
			[Newtonsoft.Json.JsonPropertyAttribute("inspection")] string inspection, 
			[Newtonsoft.Json.JsonPropertyAttribute("summaryBreakout")] string summaryBreakout, 
			[Newtonsoft.Json.JsonPropertyAttribute("OptionsString")] string optionsString, 
			[Newtonsoft.Json.JsonPropertyAttribute("mileageAskOnOpen")] bool mileageAskOnOpen, 
			[Newtonsoft.Json.JsonPropertyAttribute("mileageAskOnClose")] bool mileageAskOnClose
		)
		{
			// Plain assignments: absent string keys arrive as null and absent booleans as false.
			Phone1 = phone1;
			Phone2 = phone2;
			Phone3 = phone3;
			Phone4 = phone4;
			Phone5 = phone5;
			Phone6 = phone6;
			Email1 = email1;
			Email2 = email2;
			Email3 = email3;
			Vehicle = vehicle;
			Year = year;
			Make = make;
			Model = model;
			License = license;
			Vin = vin;
			Engine = engine;
			Trans = trans;
			Mileage = mileage;
			Inspection = inspection;
			SummaryBreakout = summaryBreakout;
			OptionsString = optionsString;
			MileageAskOnOpen = mileageAskOnOpen;
			MileageAskOnClose = mileageAskOnClose;
		}

		[Newtonsoft.Json.JsonExtensionDataAttribute]
		public System.Collections.Generic.IDictionary<string, Newtonsoft.Json.Linq.JToken> ExtensionData
		{
			get;
			set;
		}

		[Newtonsoft.Json.JsonPropertyAttribute("phone1")]
		public string Phone1
		{
			get;
		}

		[Newtonsoft.Json.JsonPropertyAttribute("phone2")]
		public string Phone2
		{
			get;
		}

		[Newtonsoft.Json.JsonPropertyAttribute("phone3")]
		public string Phone3
		{
			get;
		}

		[Newtonsoft.Json.JsonPropertyAttribute("phone4")]
		public string Phone4
		{
			get;
		}

		[Newtonsoft.Json.JsonPropertyAttribute("phone5")]
		public string Phone5
		{
			get;
		}

		[Newtonsoft.Json.JsonPropertyAttribute("phone6")]
		public string Phone6
		{
			get;
		}

		[Newtonsoft.Json.JsonPropertyAttribute("email1")]
		public string Email1
		{
			get;
		}

		[Newtonsoft.Json.JsonPropertyAttribute("email2")]
		public string Email2
		{
			get;
		}

		[Newtonsoft.Json.JsonPropertyAttribute("email3")]
		public string Email3
		{
			get;
		}

		[Newtonsoft.Json.JsonPropertyAttribute("vehicle")]
		public string Vehicle
		{
			get;
		}

		[Newtonsoft.Json.JsonPropertyAttribute("year")]
		public string Year
		{
			get;
		}

		[Newtonsoft.Json.JsonPropertyAttribute("make")]
		public string Make
		{
			get;
		}

		[Newtonsoft.Json.JsonPropertyAttribute("model")]
		public string Model
		{
			get;
		}

		[Newtonsoft.Json.JsonPropertyAttribute("license")]
		public string License
		{
			get;
		}

		[Newtonsoft.Json.JsonPropertyAttribute("vin")]
		public string Vin
		{
			get;
		}

		[Newtonsoft.Json.JsonPropertyAttribute("engine")]
		public string Engine
		{
			get;
		}

		[Newtonsoft.Json.JsonPropertyAttribute("trans")]
		public string Trans
		{
			get;
		}

		[Newtonsoft.Json.JsonPropertyAttribute("mileage")]
		public string Mileage
		{
			get;
		}

		[Newtonsoft.Json.JsonPropertyAttribute("inspection")]
		public string Inspection
		{
			get;
		}

		[Newtonsoft.Json.JsonPropertyAttribute("summaryBreakout")]
		public string SummaryBreakout
		{
			get;
		}

		/// <summary>
		/// Zero-based character position in OptionsString that MileageModeInOut reads; DEFAULT_OPEN
		/// and DEFAULT_CLOSE are the next two positions.
		/// </summary>
		private const int MILEAGE_METHOD = 93;

		/// <summary>
		/// Returns the character at a zero-based index, or a space when OptionsString is null or
		/// too short, so the derived flags read as false instead of throwing. For example, a
		/// 94-character string returns its last character for index 93 but a space for index 94. A
		/// negative index would pass the length test and throw, but every caller passes one of the
		/// three position constants.
		/// </summary>
		private char GetOptionsChar(int index)
		{
			if (this.OptionsString != null && this.OptionsString.Length > index)
			{
				return this.OptionsString[index];
			}
			return ' ';
		}

		/// <summary>
		/// Written under the key OptionsString rather than the camelCase form the other fields use.
		/// The mileage properties read it by character position.
		/// </summary>
		[Newtonsoft.Json.JsonPropertyAttribute("OptionsString")]
		public string OptionsString
		{
			get;
		}

		/// <summary>
		/// True only when position 93 holds the character '1'. A '0' or any other character there,
		/// a null string, or a string of 93 characters or fewer all give false. Not serialized.
		/// </summary>
		[Newtonsoft.Json.JsonIgnoreAttribute]
		public bool MileageModeInOut => GetOptionsChar(MILEAGE_METHOD) == '1';

		[Newtonsoft.Json.JsonPropertyAttribute("mileageAskOnOpen")]
		public bool MileageAskOnOpen
		{
			get;
		}

		/// <summary>
		/// Position read by MileageKeepCurrentOnOpen.
		/// </summary>
		private const int DEFAULT_OPEN = 94;

		[Newtonsoft.Json.JsonPropertyAttribute("mileageAskOnClose")]
		public bool MileageAskOnClose
		{
			get;
		}

		/// <summary>
		/// Three-state result: null whenever MileageAskOnOpen is false, whatever OptionsString
		/// holds; otherwise true only if position 94 is '1'. For example, MileageAskOnOpen true
		/// with a 95-character string ending in '1' gives true, while a 94-character string gives
		/// false because the lookup falls back to a space.
		/// </summary>
		[Newtonsoft.Json.JsonIgnoreAttribute]
		public bool? MileageKeepCurrentOnOpen =>
			this.MileageAskOnOpen ? (bool?)(GetOptionsChar(DEFAULT_OPEN) == '1') : null;

		/// <summary>
		/// Position read by MileageKeepPreviousOnClose.
		/// </summary>
		private const int DEFAULT_CLOSE = 95;

		/// <summary>
		/// Same three-state rule as the open flag, but gated by MileageAskOnClose and reading
		/// position 95, so OptionsString must be at least 96 characters long for that character to
		/// count.
		/// </summary>
		[Newtonsoft.Json.JsonIgnoreAttribute]
		public bool? MileageKeepPreviousOnClose =>
			this.MileageAskOnClose ? (bool?)(GetOptionsChar(DEFAULT_CLOSE) == '1') : null;

	}

	/// <summary>
	/// Identifying values for a shop database. Only serverNameProperty is required; the other
	/// strings may be null and AppSchemaReleaseDate may be absent. Missing value-type keys fall
	/// back to defaults, such as 0 for LicNo, Guid.Empty for ServiceBrokerGuid and
	/// DateTime.MinValue for DBCreated.
	/// </summary>
	public sealed class WelnerexShopDbIdents_ROWriter_UpDto
	{
		[Newtonsoft.Json.JsonConstructorAttribute]
		public WelnerexShopDbIdents_ROWriter_UpDto
		(
			[Newtonsoft.Json.JsonPropertyAttribute("licNo")] int licNo, 
			[Newtonsoft.Json.JsonPropertyAttribute("dbCreated")] System.DateTime dbCreated, 
			[Newtonsoft.Json.JsonPropertyAttribute("dalrevoTagExtendedProperty")] string dalrevoTagExtendedProperty, 
			[Newtonsoft.Json.JsonPropertyAttribute("serviceBrokerGuid")] System.Guid serviceBrokerGuid, 
			[Newtonsoft.Json.JsonPropertyAttribute("serverNameProperty")] string serverNameProperty, 
			[Newtonsoft.Json.JsonPropertyAttribute("AppSchemaReleaseVersion")] string appSchemaReleaseVersion, 
			[Newtonsoft.Json.JsonPropertyAttribute("AppSchemaReleaseDate")] System.DateTime? appSchemaReleaseDate
		)
		{
			LicNo = licNo;
			DBCreated = dbCreated;
			DalrevoTagExtendedProperty = dalrevoTagExtendedProperty;
			ServiceBrokerGuid = serviceBrokerGuid;
			// The one checked argument in this class: a null or missing serverNameProperty throws
			// ArgumentNullException.
			ServerNameProperty = serverNameProperty ?? throw new System.ArgumentNullException("serverNameProperty");
			AppSchemaReleaseVersion = appSchemaReleaseVersion;
			AppSchemaReleaseDate = appSchemaReleaseDate;
		}

		[Newtonsoft.Json.JsonExtensionDataAttribute]
		public System.Collections.Generic.IDictionary<string, Newtonsoft.Json.Linq.JToken> ExtensionData
		{
			get;
			set;
		}

		[Newtonsoft.Json.JsonPropertyAttribute("licNo")]
		public int LicNo
		{
			get;
		}

		[Newtonsoft.Json.JsonPropertyAttribute("dbCreated")]
		public System.DateTime DBCreated
		{
			get;
		}

		[Newtonsoft.Json.JsonPropertyAttribute("dalrevoTagExtendedProperty")]
		public string DalrevoTagExtendedProperty
		{
			get;
		}

		[Newtonsoft.Json.JsonPropertyAttribute("serviceBrokerGuid")]
		public System.Guid ServiceBrokerGuid
		{
			get;
		}

		[Newtonsoft.Json.JsonPropertyAttribute("serverNameProperty")]
		public string ServerNameProperty
		{
			get;
		}

		/// <summary>
		/// Keyed in PascalCase, like AppSchemaReleaseDate, while the other keys here are camelCase.
		/// </summary>
		[Newtonsoft.Json.JsonPropertyAttribute("AppSchemaReleaseVersion")]
		public string AppSchemaReleaseVersion
		{
			get;
		}

		[Newtonsoft.Json.JsonPropertyAttribute("AppSchemaReleaseDate")]
		public System.DateTime? AppSchemaReleaseDate
		{
			get;
		}

	}

	/// <summary>
	/// One user row. tableName, identifier and displayName must be non-null. inactive is
	/// three-state and null when absent, while hidden is a plain bool that defaults to false.
	/// </summary>
	public sealed class WelnerexUser_ROWriter_UpDto
	{
		[Newtonsoft.Json.JsonConstructorAttribute]
		public WelnerexUser_ROWriter_UpDto
		(
			[Newtonsoft.Json.JsonPropertyAttribute("tableName")] string tableName, 
			[Newtonsoft.Json.JsonPropertyAttribute("identifier")] string identifier, 
			[Newtonsoft.Json.JsonPropertyAttribute("displayName")] string displayName, 
			[Newtonsoft.Json.JsonPropertyAttribute("inactive")] bool? inactive, 
			[Newtonsoft.Json.JsonPropertyAttribute("hidden")] bool hidden, 
			[Newtonsoft.Json.JsonPropertyAttribute("row_GUID")] System.Guid rowGuid, 
			[Newtonsoft.Json.JsonPropertyAttribute("ROVERSION")] long rowVersion, 
			[Newtonsoft.Json.JsonPropertyAttribute("CSGUID")] System.Guid csGuid, 
			[Newtonsoft.Json.JsonPropertyAttribute("LICNO")] int licNo
		)
		{
			TableName = tableName ?? throw new System.ArgumentNullException("tableName");
			Identifier = identifier ?? throw new System.ArgumentNullException("identifier");
			DisplayName = displayName ?? throw new System.ArgumentNullException("displayName");
			Inactive = inactive;
			Hidden = hidden;
			// These row values use the keys row_GUID, ROVERSION, CSGUID and LICNO, the same keys
			// that WelnerexVehicleNote_ROWriter_DownDto uses.
			RowGuid = rowGuid;
			RowVersion = rowVersion;
			CSGuid = csGuid;
			LicNo = licNo;
		}

		[Newtonsoft.Json.JsonExtensionDataAttribute]
		public System.Collections.Generic.IDictionary<string, Newtonsoft.Json.Linq.JToken> ExtensionData
		{
			get;
			set;
		}

		[Newtonsoft.Json.JsonPropertyAttribute("tableName")]
		public string TableName
		{
			get;
		}

		[Newtonsoft.Json.JsonPropertyAttribute("identifier")]
		public string Identifier
		{
			get;
		}

		[Newtonsoft.Json.JsonPropertyAttribute("displayName")]
		public string DisplayName
		{
			get;
		}

		/// <summary>
		/// Nullable, so null is a distinct state from false here; Hidden has no such third state.
		/// </summary>
		[Newtonsoft.Json.JsonPropertyAttribute("inactive")]
		public bool? Inactive
		{
			get;
		}

		[Newtonsoft.Json.JsonPropertyAttribute("hidden")]
		public bool Hidden
		{
			get;
		}

		[Newtonsoft.Json.JsonPropertyAttribute("row_GUID")]
		public System.Guid RowGuid
		{
			get;
		}

		[Newtonsoft.Json.JsonPropertyAttribute("ROVERSION")]
		public long RowVersion
		{
			get;
		}

		[Newtonsoft.Json.JsonPropertyAttribute("CSGUID")]
		public System.Guid CSGuid
		{
			get;
		}

		[Newtonsoft.Json.JsonPropertyAttribute("LICNO")]
		public int LicNo
		{
			get;
		}

	}

	/// <summary>
	/// One vehicle note: an integer id and a long version, a required field name and text, an edit
	/// mode, and an optional ROWriter block that stays null when omitted.
	/// </summary>
	public sealed class WelnerexVehicleNote_DownDto
	{
		[Newtonsoft.Json.JsonConstructorAttribute]
		public WelnerexVehicleNote_DownDto
		(
			[Newtonsoft.Json.JsonPropertyAttribute("welnerexVehicleNoteId")] int welnerexVehicleNoteId, 
			[Newtonsoft.Json.JsonPropertyAttribute("welnerexVehicleNoteVersion")] long welnerexVehicleNoteVersion, 
			[Newtonsoft.Json.JsonPropertyAttribute("fieldName")] string fieldName, 
			[Newtonsoft.Json.JsonPropertyAttribute("editMode")] NoteEditMode editMode, 
			[Newtonsoft.Json.JsonPropertyAttribute("text")] string text, 
			[Newtonsoft.Json.JsonPropertyAttribute("forROWriter")] WelnerexVehicleNote_ROWriter_DownDto forROWriter = null
		)
		{
			WelnerexVehicleNoteId = welnerexVehicleNoteId;
			WelnerexVehicleNoteVersion = welnerexVehicleNoteVersion;
			// fieldName and text are the only checked arguments. An empty string passes; only null
			// throws.
			FieldName = fieldName ?? throw new System.ArgumentNullException("fieldName");
			EditMode = editMode;
			Text = text ?? throw new System.ArgumentNullException("text");
			ForROWriter = forROWriter;
		}

		[Newtonsoft.Json.JsonExtensionDataAttribute]
		public System.Collections.Generic.IDictionary<string, Newtonsoft.Json.Linq.JToken> ExtensionData
		{
			get;
			set;
		}

		[Newtonsoft.Json.JsonPropertyAttribute("welnerexVehicleNoteId")]
		public int WelnerexVehicleNoteId
		{
			get;
		}

		[Newtonsoft.Json.JsonPropertyAttribute("welnerexVehicleNoteVersion")]
		public long WelnerexVehicleNoteVersion
		{
			get;
		}

		[Newtonsoft.Json.JsonPropertyAttribute("fieldName")]
		public string FieldName
		{
			get;
		}

		/// <summary>
		/// A missing editMode key gives default(NoteEditMode) rather than an exception.
		/// </summary>
		[Newtonsoft.Json.JsonPropertyAttribute("editMode")]
		public NoteEditMode EditMode
		{
			get;
		}

		[Newtonsoft.Json.JsonPropertyAttribute("text")]
		public string Text
		{
			get;
		}

		[Newtonsoft.Json.JsonPropertyAttribute("forROWriter")]
		public WelnerexVehicleNote_ROWriter_DownDto ForROWriter
		{
			get;
		}

	}

	/// <summary>
	/// Per-note result for a vehicle note, using the same welnerexVehicleNoteId and
	/// welnerexVehicleNoteVersion JSON keys as WelnerexVehicleNote_DownDto, so a receipt and a note
	/// can be matched on those two values. Id and version have no default values. Timing, error and
	/// ROWriter data are optional and default to null. Implements IEntityRcptDto with
	/// WelnerexEntityUpdate_ReceiptErrorDto as its type argument.
	/// </summary>
	public sealed class WelnerexVehicleNote_ReceiptDto : IEntityRcptDto<WelnerexEntityUpdate_ReceiptErrorDto>
	{
		[Newtonsoft.Json.JsonConstructorAttribute]
		public WelnerexVehicleNote_ReceiptDto
		(
			[Newtonsoft.Json.JsonPropertyAttribute("welnerexVehicleNoteId")] int welnerexVehicleNoteId, 
			[Newtonsoft.Json.JsonPropertyAttribute("welnerexVehicleNoteVersion")] long welnerexVehicleNoteVersion, 
			[Newtonsoft.Json.JsonPropertyAttribute("timeTakenMS")] int? timeTakenMS = default, 
			[Newtonsoft.Json.JsonPropertyAttribute("error")] WelnerexEntityUpdate_ReceiptErrorDto error = null, 
			[Newtonsoft.Json.JsonPropertyAttribute("fromROWriter")] WelnerexVehicleNote_ROWriter_ReceiptDto fromROWriter = null
		)
		{
			WelnerexVehicleNoteId = welnerexVehicleNoteId;
			WelnerexVehicleNoteVersion = welnerexVehicleNoteVersion;
			// No checks: a receipt may carry an Error, a FromROWriter block, both or neither, and
			// nothing here enforces any combination.
			TimeTakenMS = timeTakenMS;
			Error = error;
			FromROWriter = fromROWriter;
		}

		[Newtonsoft.Json.JsonExtensionDataAttribute]
		public System.Collections.Generic.IDictionary<string, Newtonsoft.Json.Linq.JToken> ExtensionData
		{
			get;
			set;
		}

		[Newtonsoft.Json.JsonPropertyAttribute("welnerexVehicleNoteId")]
		public int WelnerexVehicleNoteId
		{
			get;
		}

		[Newtonsoft.Json.JsonPropertyAttribute("welnerexVehicleNoteVersion")]
		public long WelnerexVehicleNoteVersion
		{
			get;
		}

		/// <summary>
		/// Null when the payload omits timeTakenMS, which is different from a reported value of 0.
		/// </summary>
		[Newtonsoft.Json.JsonPropertyAttribute("timeTakenMS")]
		public int? TimeTakenMS
		{
			get;
		}

		[Newtonsoft.Json.JsonPropertyAttribute("error")]
		public WelnerexEntityUpdate_ReceiptErrorDto Error
		{
			get;
		}

		[Newtonsoft.Json.JsonPropertyAttribute("fromROWriter")]
		public WelnerexVehicleNote_ROWriter_ReceiptDto FromROWriter
		{
			get;
		}

	}

	/// <summary>
	/// ROWriter row values for a vehicle note. All four members are unchecked value types, so
	/// missing keys become Guid.Empty or 0.
	/// </summary>
	public sealed class WelnerexVehicleNote_ROWriter_DownDto
	{
		[Newtonsoft.Json.JsonConstructorAttribute]
		public WelnerexVehicleNote_ROWriter_DownDto
		(
			[Newtonsoft.Json.JsonPropertyAttribute("row_GUID")] System.Guid rowGuid, 
			[Newtonsoft.Json.JsonPropertyAttribute("CSGUID")] System.Guid csGuid, 
			[Newtonsoft.Json.JsonPropertyAttribute("LICNO")] int licNo, 
			[Newtonsoft.Json.JsonPropertyAttribute("ROVERSION")] long rowVersion
		)
		{
			RowGuid = rowGuid;
			CSGuid = csGuid;
			LicNo = licNo;
			RowVersion = rowVersion;
		}

		[Newtonsoft.Json.JsonExtensionDataAttribute]
		public System.Collections.Generic.IDictionary<string, Newtonsoft.Json.Linq.JToken> ExtensionData
		{
			get;
			set;
		}

		[Newtonsoft.Json.JsonPropertyAttribute("row_GUID")]
		public System.Guid RowGuid
		{
			get;
		}

		[Newtonsoft.Json.JsonPropertyAttribute("CSGUID")]
		public System.Guid CSGuid
		{
			get;
		}

		[Newtonsoft.Json.JsonPropertyAttribute("LICNO")]
		public int LicNo
		{
			get;
		}

		[Newtonsoft.Json.JsonPropertyAttribute("ROVERSION")]
		public long RowVersion
		{
			get;
		}

	}

	/// <summary>
	/// ROWriter result for a vehicle note: two long versions under the keys ROVersionDown and
	/// ROVersionUp, plus a required Text.
	/// </summary>
	public sealed class WelnerexVehicleNote_ROWriter_ReceiptDto
	{
		[Newtonsoft.Json.JsonConstructorAttribute]
		public WelnerexVehicleNote_ROWriter_ReceiptDto
		(
			[Newtonsoft.Json.JsonPropertyAttribute("ROVersionDown")] long rowVersionDown, 
			[Newtonsoft.Json.JsonPropertyAttribute("ROVersionUp")] long rowVersionUp, 
			[Newtonsoft.Json.JsonPropertyAttribute("Text")] string text
		)
		{
			RowVersionDown = rowVersionDown;
			RowVersionUp = rowVersionUp;
			// Text is the only checked argument, and a null Text throws ArgumentNullException.
			Text = text ?? throw new System.ArgumentNullException("text");
		}

		[Newtonsoft.Json.JsonExtensionDataAttribute]
		public System.Collections.Generic.IDictionary<string, Newtonsoft.Json.Linq.JToken> ExtensionData
		{
			get;
			set;
		}

		[Newtonsoft.Json.JsonPropertyAttribute("ROVersionDown")]
		public long RowVersionDown
		{
			get;
		}

		[Newtonsoft.Json.JsonPropertyAttribute("ROVersionUp")]
		public long RowVersionUp
		{
			get;
		}

		/// <summary>
		/// Keyed as capitalized Text, unlike the lowercase text key of WelnerexVehicleNote_DownDto.
		/// </summary>
		[Newtonsoft.Json.JsonPropertyAttribute("Text")]
		public string Text
		{
			get;
		}

	}

}
