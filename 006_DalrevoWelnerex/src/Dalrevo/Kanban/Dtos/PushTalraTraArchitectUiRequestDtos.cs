using ExhaustiveMatching;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Dalrevo.Welnerex.Dtos.Internal;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Dalrevo.Kanban.Dtos
    {
    /// <summary>
    /// Represents an individual phone number entry (kind, raw number, optional user notes).
    /// </summary>
    public class PhoneNumberDto
        {
        /// <summary>
        /// Initializes a new instance of the <see cref="PhoneNumberDto"/> class.
        /// </summary>
        /// <param name="kind"> The human-friendly label for this phone number (for example, "Primary",
        /// "ALT PH", or "VOICE"). This may originate directly from DALREVO, or from user overrides applied
        /// via the Desktop UI. </param>
        /// <param name="number"> The phone number associated with this DTO. This is generally a more-or-less
        /// raw value string with all its formatting and punctuation intact, but when generated default
        /// user preferences, the shell will attempt to 'clean' that up a bit.</param>
        /// <param name="notes"> Free-form notes containing any rider information on this number. This could include
        /// preferred contact methods, best time of day to try and reach someone, their favorite dessert, etc. </param>
        [JsonConstructor]
        public PhoneNumberDto
            (
            [JsonProperty(PropertyName = "kind",   Required = Required.Always)] string kind,
            [JsonProperty(PropertyName = "number", Required = Required.Always)] string number,
            [JsonProperty(PropertyName = "notes",  Required = Required.Default)] string notes = null
            )
            {
            // Required.Always only guards JSON input. These throws also reject null when the DTO
            // is built directly in code. Notes stays optional and may be null.
            Kind   = kind   ?? throw new ArgumentNullException( nameof(kind) );
            Number = number ?? throw new ArgumentNullException( nameof(number) );
            Notes  = notes;
            }

        /// <summary>
        /// Extension data to catch any unrecognized properties that may be present in the JSON.
        /// </summary>
        [JsonExtensionData]
        public IDictionary<string, JToken> ExtensionData { get; set; }

        /// <summary>
        /// The human-friendly label for this phone number (for example, "Primary", "ALT PH", or "VOICE").
        /// This may originate directly from DALREVO, or from user overrides applied via the Desktop UI.
        /// </summary>
        [JsonProperty( "kind", Required = Required.Always )]
        public string Kind { get; }

        /// <summary>
        /// The phone number associated with this DTO. This is generally a more-or-less raw value string
        /// with all its formatting and punctuation intact, but when generated default user preferences,
        /// the shell will attempt to 'clean' that up a bit.
        /// </summary>
        [JsonProperty( "number", Required = Required.Always )]
        public string Number { get; }

        /// <summary>
        /// Free-form notes containing any rider information on this number. This could include
        /// preferred contact methods, best time of day to try and reach someone, their favorite
        /// dessert, etc.
        /// </summary>
        [JsonProperty( "notes", Required = Required.Default )]
        public string Notes { get; }
        }

    /// <summary>
    /// Request body for pushing the already-FILTERED, Architect UI subset of the repair order data
    /// to the remote TalraTra Solvatia instance. This pushes only the data that would be visible
    /// on the client-side dashboard (which can be a subset of all the data from DALREVO).
    /// </summary>
    public sealed class PushRepairOrdersRequestBody
        {
        /// <summary>
        /// Initializes a new instance of the <see cref="PushRepairOrdersRequestBody"/> class.
        /// </summary>
        /// <param name="companyKey"> The company identifier from DALREVO. </param>
        /// <param name="statusFilter"> The current Architect UI status filter value. </param>
        /// <param name="repairOrders"> The filtered subset of repair order data. </param>
        /// <param name="machineName"> Optional machine name for diagnostics and logging. </param>
        /// <param name="mode"> The push mode, which can be prepare or refresh. See README file for details. </param>
        /// <param name="listGroupKey"> The selected materialized list group key (Phase 2). </param>
        [JsonConstructor]
        public PushRepairOrdersRequestBody
            (
            [JsonProperty( "companyKey"   , Required = Required.Always )] string                     companyKey,
            [JsonProperty( "statusFilter" , Required = Required.Always )] string                     statusFilter,
            [JsonProperty( "repairOrders" , Required = Required.Always )] IReadOnlyList<RepairOrderDto> repairOrders,
            [JsonProperty( "machineName"  , Required = Required.Default )] string                    machineName,
            [JsonProperty( "mode"         , Required = Required.Default )] string                    mode,
            [JsonProperty( "listGroupKey" , Required = Required.Default )] string                    listGroupKey = null
            )
            {
            // Only these three values must be non-null. Mode is stored as given and is not checked
            // here against the prepare and refresh values.
            CompanyKey   = companyKey   ?? throw new ArgumentNullException( nameof(companyKey) );
            StatusFilter = statusFilter ?? throw new ArgumentNullException( nameof(statusFilter) );
            // The list is stored by reference, not copied, so later changes the caller makes to it
            // show up in this body.
            RepairOrders = repairOrders ?? throw new ArgumentNullException( nameof(repairOrders) );
            // These three may stay null, and their public setters let them be filled in after
            // construction.
            MachineName  = machineName;
            Mode         = mode;
            ListGroupKey = listGroupKey;
            }

        /// <summary>
        /// Extension data to catch any unrecognized properties that may be present in the JSON.
        /// </summary>
        [JsonExtensionData]
        public IDictionary<string, JToken> ExtensionData { get; set; }

        /// <summary>
        /// The company identifier from DALREVO (maps to tblCompany.sCompanyNumber).
        /// This will be hashed as part of the secure metadata envelope.
        /// </summary>
        [JsonProperty( "companyKey", Required = Required.Always )]
        public string CompanyKey { get; }

        /// <summary>
        /// The status filter that was active in the Architect UI when this data was fetched.
        /// This matches the UI dropdown values in the VelsaVel.
        /// Example values: "All", "All (no closed)", "Estimate", "In Process", "Awaiting Parts", "Complete", "Closed".
        /// </summary>
        [JsonProperty( "statusFilter", Required = Required.Always )]
        public string StatusFilter { get; }

        /// <summary>
        /// The repair orders that are currently visible in the Architect UI dashboard,
        /// selected from the materialized list group snapshot.
        /// </summary>
        [JsonProperty( "repairOrders", Required = Required.Always )]
        public IReadOnlyList<RepairOrderDto> RepairOrders { get; }

        /// <summary>
        /// Optional machine name of the DALREVO workstation for diagnostics and logging.
        /// </summary>
        [JsonProperty( "machineName", Required = Required.Default )]
        public string MachineName { get; set; }

        /// <summary>
        /// The push mode, which can be prepare or refresh. Prepare will return the required payload size
        /// and hashes, and the list group key. Refresh will actually push the data to cloud storage and
        /// update the Solvatia Office database. See README.md for details.
        /// </summary>
        [JsonProperty( "mode", Required = Required.Default )]
        public string Mode { get; set; }

        /// <summary>
        /// The materialized list group key (e.g., "active", "closed", "archived") representing
        /// the RO population selected for export. Null for legacy single-upload flows or prepare-only requests.
        /// </summary>
        [JsonProperty( "listGroupKey", Required = Required.Default )]
        public string ListGroupKey { get; set; }
        }

    /// <summary>
    /// Represents a single repair order as currently displayed in the DALREVO Architect dashboard.
    /// This is a client-side view-model that mirrors the columns from the Advisor Dashboard
    /// Repair Orders List, plus Journal notes when available.
    ///
    /// Security note: This DTO does NOT include an DALREVO access token. The TalraTra Solvatia
    /// server will use its own authenticated DALREVO API connection to fetch additional data if needed.
    ///
    /// Data richness note: All identifier-type fields (PrimaryKey, RONumber, CustomerID, VehicleId,
    /// etc.) are sent as fully HYDRATED values, not raw foreign keys. These represent the human-readable
    /// text, usually normalized, that appears on the DALREVO Repair Order Dashboard in the Advisor/Architect UI.
    /// For example, PrimaryKey could be "C3D8" and CustomerID could be "BEAN, CORN".
    /// </summary>
    public class RepairOrderDto
        {
        /// <summary>
        /// Initializes a new instance of the <see cref="RepairOrderDto"/> class.
        /// </summary>
        /// <param name="primaryKey"> RO Number with prefix (e.g., "R123-99"). </param>
        /// <param name="primaryKeyPrefix"> RO prefix letter (e.g., "R", "E", "I"). </param>
        /// <param name="repairOrderNumber"> RO Number base (e.g., "123"). </param>
        /// <param name="status"> RO status as a single normalized string. </param>
        /// <param name="customerId"> Customer display string. </param>
        /// <param name="vehicleId"> Vehicle display string. </param>
        [JsonConstructor]
        public RepairOrderDto
            (
            [JsonProperty( "primaryKey"        , Required = Required.Always )] string  primaryKey,
            [JsonProperty( "primaryKeyPrefix"  , Required = Required.Always )] string  primaryKeyPrefix,
            [JsonProperty( "repairOrderNumber" , Required = Required.Always )] string  repairOrderNumber,
            [JsonProperty( "status"            , Required = Required.Always )] string  status,
            [JsonProperty( "customerId"        , Required = Required.AllowNull )] string  customerId,
            [JsonProperty( "vehicleId"         , Required = Required.AllowNull )] string  vehicleId
            )
            {
            // Only the three identity parts throw on null. Status falls back to an empty string,
            // so code-built instances never hold a null status. The customer and vehicle display
            // strings may stay null.
            PrimaryKey        = primaryKey        ?? throw new ArgumentNullException( nameof(primaryKey) );
            PrimaryKeyPrefix  = primaryKeyPrefix  ?? throw new ArgumentNullException( nameof(primaryKeyPrefix) );
            RepairOrderNumber = repairOrderNumber ?? throw new ArgumentNullException( nameof(repairOrderNumber) );
            Status            = status ?? string.Empty;
            CustomerId        = customerId;
            VehicleId         = vehicleId;
            }

        /// <summary>
        /// RO Number with prefix exactly as shown in DALREVO (e.g., "R123-99").
        /// This is the primary human-readable identifier in the Architect UI.
        /// </summary>
        [JsonProperty("primaryKey", Required = Required.Always )]
        public string PrimaryKey { get; set; }

        /// <summary>
        /// RO prefix letter without the number (e.g., "R", "E", "I").
        /// </summary>
        [JsonProperty("primaryKeyPrefix", Required = Required.Always )]
        public string PrimaryKeyPrefix { get; set; }

        /// <summary>
        /// RO Number base without prefix, branch, or sequence (e.g., "123").
        /// </summary>
        [JsonProperty("repairOrderNumber", Required = Required.Always )]
        public string RepairOrderNumber { get; set; }

        /// <summary>
        /// Invoice number string, if an invoice exists for this repair order.
        /// </summary>
        [JsonProperty("invoiceNumber", Required = Required.Default )]
        public string InvoiceNumber { get; set; }

        /// <summary>
        /// Estimate number string, if this is an estimate-based RO.
        /// </summary>
        [JsonProperty("estimateNumber", Required = Required.Default )]
        public string EstimateNumber { get; set; }

        /// <summary>
        /// Appointment time as Unix timestamp (seconds since epoch), or null if no appointment.
        /// </summary>
        [JsonProperty("appointmentAt", Required = Required.Default )]
        public long? AppointmentAt { get; set; }

        /// <summary>
        /// RO status as a single normalized string with underscores (e.g., "In_Process", "Awaiting_Parts", "Complete", "Closed").
        /// </summary>
        [JsonProperty("status", Required = Required.Always )]
        public string Status { get; set; }

        /// <summary>
        /// Customer display string as shown in the Architect list (e.g., "BEAN, CORN").
        /// </summary>
        [JsonProperty("customerId", Required = Required.Default )]
        public string CustomerId { get; set; }

        /// <summary>
        /// Customer ID from DALREVO (maps to tblCustomer.sCustomerNumber). If present, this may
        /// be hashed for anonymization before being displayed to users on the public web.
        /// </summary>
        [JsonProperty("customerReference", Required = Required.Default )]
        public string CustomerReference { get; set; }

        /// <summary>
        /// Customer business name from DALREVO (maps to tblCustomer.sBusinessName). If present, this may
        /// be hashed for anonymization before being displayed to users on the public web.
        /// </summary>
        [JsonProperty("customerBusiness", Required = Required.Default )]
        public string CustomerBusiness { get; set; }

        /// <summary>
        /// Customer first name from DALREVO (maps to tblCustomer.sFirstName). If present, this may
        /// be hashed for anonymization before being displayed to users on the public web.
        /// </summary>
        [JsonProperty("customerFirstName", Required = Required.Default )]
        public string CustomerFirstName { get; set; }

        /// <summary>
        /// Customer last name from DALREVO (maps to tblCustomer.sLastName). If present, this may
        /// be hashed for anonymization before being displayed to users on the public web.
        /// </summary>
        [JsonProperty("customerLastName", Required = Required.Default )]
        public string CustomerLastName { get; set; }

        /// <summary>
        /// Customer email address from DALREVO (maps to tblCustomer.sEmail). If present, this may
        /// be hashed for anonymization before being displayed to users on the public web.
        /// </summary>
        [JsonProperty("customerEmail", Required = Required.Default )]
        public string CustomerEmail { get; set; }

        /// <summary>
        /// Customer phone numbers as best determined by the VelsaVel (or user overrides).
        /// This mirrors the best-effort display/prompt shape used by the VelsaVel UI:
        /// - 0 phones: no usable phone data found
        /// - 1 phone: directly CONNECT prompt is possible
        /// - 2+ phones: CONFIRM prompt with numbered selection is needed
        /// </summary>
        [JsonProperty( "customerPhones", Required = Required.Default )]
        public List<PhoneNumberDto> CustomerPhones { get; } = new List<PhoneNumberDto>();

        /// <summary>
        /// Vehicle display string as shown in the Architect list (e.g., "2014 Buick Verano Convenience/Sport/Turbo AWD ")
        /// </summary>
        [JsonProperty("vehicleId", Required = Required.Default )]
        public string VehicleId { get; set; }

        /// <summary>
        /// Customer-supplied vehicle label or unit number from DALREVO (maps to tblUnit.sReference).
        /// This is the customer's own label for the vehicle (e.g., "Red Truck", "U12345").
        /// If present, this may be hashed for anonymization before being displayed to users on the public web.
        /// </summary>
        [JsonProperty("vehicleReference", Required = Required.Default )]
        public string VehicleReference { get; set; }

        /// <summary>
        /// Vehicle manufacturer/make from DALREVO (maps to tblMake text-resolved from iMakeId).
        /// Examples: "Buick", "Ford", "Toyota", "Chevrolet".
        /// This is a key portion of the vehicle identification and may be relevant to
        /// anonymization, as it is part of the "YMMT".
        /// </summary>
        [JsonProperty("vehicleMake", Required = Required.Default )]
        public string VehicleMake { get; set; }

        /// <summary>
        /// Vehicle model from DALREVO (maps to tblModel text-resolved from iModelId).
        /// Examples: "Verano", "F-150", "Camry", "Corvette".
        /// This is a key portion of the vehicle identification and may be relevant to
        /// anonymization, as it is part of the "YMMT".
        /// </summary>
        [JsonProperty("vehicleModel", Required = Required.Default )]
        public string VehicleModel { get; set; }

        /// <summary>
        /// Vehicle model year from DALREVO (maps to tblModelYear.iYear).
        /// Examples: 2014, 2020, 2024.
        /// This is a key portion of the vehicle identification and may be relevant to
        /// anonymization, as it is part of the "YMMT".
        /// </summary>
        [JsonProperty("vehicleYear", Required = Required.Default )]
        public int? VehicleYear { get; set; }

        /// <summary>
        /// Vehicle license plate issuer from DALREVO (maps to tblUnit.sLicenseState when issuer indicates US State).
        /// </summary>
        [JsonProperty("vehiclePlateIssuer", Required = Required.Default )]
        public string VehiclePlateIssuer { get; set; }

        /// <summary>
        /// Vehicle license plate from DALREVO (maps to tblUnit.sLicenseNumber).
        /// </summary>
        [JsonProperty("vehiclePlate", Required = Required.Default )]
        public string VehiclePlate { get; set; }

        /// <summary>
        /// Vehicle VIN from DALREVO (maps to tblUnitInVin.sVIN).
        /// Full VIN if not hidden by customer's anonymity request, hashed if "anonymized" by them.
        /// </summary>
        [JsonProperty("vehicleVin", Required = Required.Default )]
        public string VehicleVin { get; set; }

        /// <summary>
        /// Vehicle mileage from DALREVO (maps to tblUnit.iMileage).
        /// </summary>
        [JsonProperty("vehicleMileage", Required = Required.Default )]
        public int? VehicleMileage { get; set; }

        /// <summary>
        /// Vehicle odometer units from DALREVO (maps to tblUnit.iMileUnits - Miles or Kilometers).
        /// </summary>
        [JsonProperty("vehicleMileageUnit", Required = Required.Default )]
        public string VehicleOdometerUnit { get; set; }

        /// <summary>
        /// Created date as Unix timestamp (seconds since epoch).
        /// In current DALREVO data shape this is exposed through dtmDate600.
        /// </summary>
        [JsonProperty("dateCreated", Required = Required.Default )]
        public long? DateCreated { get; set; }

        /// <summary>
        /// Due date as Unix timestamp (seconds since epoch).
        /// In DALREVO this corresponds to tblRo.dtmDate200 (sometimes "Sold").
        /// </summary>
        [JsonProperty("dateDue", Required = Required.Default )]
        public long? DateDue { get; set; }

        /// <summary>
        /// Appointment date as Unix timestamp (seconds since epoch) when a date+time pair exists.
        /// In DALREVO this is represented by tblRo.dtmDate400 + tblRo.timAppointment.
        /// </summary>
        [JsonProperty("dateAppointment", Required = Required.Default )]
        public long? DateAppointment { get; set; }

        /// <summary>
        /// Arrived date as Unix timestamp (seconds since epoch).
        /// In DALREVO this corresponds to tblRo.dtmArriveTime on the workflow milestones panel.
        /// </summary>
        [JsonProperty("dateArrived", Required = Required.Default )]
        public long? DateArrived { get; set; }

        /// <summary>
        /// Finished date as Unix timestamp (seconds since epoch).
        /// In DALREVO this corresponds to tblRo.dtmDate800.
        /// </summary>
        [JsonProperty("dateFinished", Required = Required.Default )]
        public long? DateFinished { get; set; }

        /// <summary>
        /// Paid date as Unix timestamp (seconds since epoch).
        /// In DALREVO this corresponds to tblRo.dtmDate1000.
        /// </summary>
        [JsonProperty("datePaid", Required = Required.Default )]
        public long? DatePaid { get; set; }

        /// <summary>
        /// Promised date as Unix timestamp (seconds since epoch).
        /// In DALREVO this corresponds to tblRo.dtmRequested (Customer Promise on milestones panel).
        /// </summary>
        [JsonProperty("datePromised", Required = Required.Default )]
        public long? DatePromised { get; set; }

        /// <summary>
        /// Actual labor hours worked (maps to tblRo.fActualHrs).
        /// </summary>
        [JsonProperty("timeActualHours", Required = Required.Default )]
        public decimal? TimeActualHours { get; set; }

        /// <summary>
        /// Billed labor hours (maps to tblRo.fBilledHrs).
        /// </summary>
        [JsonProperty("timeBilledHours", Required = Required.Default )]
        public decimal? TimeBilledHours { get; set; }

        /// <summary>
        /// Total amount billed for this repair order (maps to tblRo.curBilled + curRndOffBilled, or similar billing totals concept).
        /// </summary>
        [JsonProperty("amountBilled", Required = Required.Default )]
        public decimal? AmountBilled { get; set; }

        /// <summary>
        /// Additional journal note details that roughly mirror Architect's Journal rows.
        /// </summary>
        [JsonProperty("notes")]
        public Dictionary<string, string> Notes { get; } =
            new Dictionary<string, string>( StringComparer.OrdinalIgnoreCase );

        /// <summary>
        /// Extension data to catch any unrecognized properties that may be present in the JSON.
        /// </summary>
        [JsonExtensionData]
        public Dictionary<string, JToken> ExtensionData { get; set; }

        /// <summary>
        /// Repair order notes themselves, if available.
        /// </summary>
        [JsonIgnore]
        public string RepairOrderNotes
            {
                // Each note property is a view over the Notes dictionary, which is what gets
                // serialized as "notes". These properties are themselves ignored by JSON. The
                // dictionary compares keys ignoring case, so a key that differs only in case
                // reaches the same note.
                get => GetNoteOrNull( "RepairOrderNotes" );
                set => SetOrRemoveNote( "RepairOrderNotes", value );
            }

        /// <summary>
        /// Customer concerns as entered by the service advisor, if available.
        /// </summary>
        [JsonIgnore]
        public string CustomerConcerns
            {
                get => GetNoteOrNull( "CustomerConcerns" );
                set => SetOrRemoveNote( "CustomerConcerns", value );
            }

        /// <summary>
        /// Customer notes that are typically recorded in the journal, if available.
        /// </summary>
        [JsonIgnore]
        public string CustomerNotes
            {
                get => GetNoteOrNull( "CustomerNotes" );
                set => SetOrRemoveNote( "CustomerNotes", value );
            }

        /// <summary>
        /// Vehicle notes that typically appear in the journal, if available.
        /// </summary>
        [JsonIgnore]
        public string VehicleNotes
            {
                get => GetNoteOrNull( "VehicleNotes" );
                set => SetOrRemoveNote( "VehicleNotes", value );
            }

        /// <summary>
        /// Recommendations and similar backup-style notes, if available.
        /// </summary>
        [JsonIgnore]
        public string Recommendations
            {
                get => GetNoteOrNull( "Recommendations" );
                set => SetOrRemoveNote( "Recommendations", value );
            }

        /// <summary>
        /// A stored entry that fails IsSet reads as null, the same as a missing key.
        /// </summary>
        string GetNoteOrNull ( string key )
            {
            return Notes.TryGetValue( key, out string value ) && value.IsSet() ? value : null;
            }

        /// <summary>
        /// Assigning a value that fails IsSet removes the key instead of storing it. Through these
        /// setters, Notes never holds such an entry, though direct writes to Notes bypass this.
        /// </summary>
        void SetOrRemoveNote ( string key, string value )
            {
            if ( value.IsSet () )
                Notes[key] = value;
            else
                Notes.Remove( key );
            }

        /// <summary>
        /// APPOINTMENT time as a C# DateTime.
        /// </summary>
        [JsonIgnore]
        public DateTime? AppointmentAtAsDate => VelsaVelDtoExtensions.ToDateTimeFromUnixTimeSeconds(AppointmentAt);

        /// <summary>
        /// Created time as a C# DateTime.
        /// </summary>
        [JsonIgnore]
        public DateTime? DateCreatedAsDate => VelsaVelDtoExtensions.ToDateTimeFromUnixTimeSeconds(DateCreated);

        /// <summary>
        /// Due time as a C# DateTime.
        /// </summary>
        [JsonIgnore]
        public DateTime? DateDueAsDate => VelsaVelDtoExtensions.ToDateTimeFromUnixTimeSeconds(DateDue);

        /// <summary>
        /// Appointment time as a C# DateTime (dual DALREVO fields: date + time pair).
        /// </summary>
        [JsonIgnore]
        public DateTime? DateAppointmentAsDate => VelsaVelDtoExtensions.ToDateTimeFromUnixTimeSeconds(DateAppointment);

        /// <summary>
        /// Arrived time as a C# DateTime (maps to tblRo.dtmArriveTime).
        /// </summary>
        [JsonIgnore]
        public DateTime? DateArrivedAsDate => VelsaVelDtoExtensions.ToDateTimeFromUnixTimeSeconds(DateArrived);

        /// <summary>
        /// Finished time as a C# DateTime.
        /// </summary>
        [JsonIgnore]
        public DateTime? DateFinishedAsDate => VelsaVelDtoExtensions.ToDateTimeFromUnixTimeSeconds(DateFinished);

        /// <summary>
        /// Paid time as a C# DateTime.
        /// </summary>
        [JsonIgnore]
        public DateTime? DatePaidAsDate => VelsaVelDtoExtensions.ToDateTimeFromUnixTimeSeconds(DatePaid);

        /// <summary>
        /// Promised time as a C# DateTime.
        /// </summary>
        [JsonIgnore]
        public DateTime? DatePromisedAsDate => VelsaVelDtoExtensions.ToDateTimeFromUnixTimeSeconds(DatePromised);

        /// <summary>
        /// Gets the best RO identifier for display and local sorting, preferring repair order, then invoice, then estimate.
        /// </summary>
        /// <returns>
        /// The best display value and source name, or (null, string.Empty) if no identifier is available.
        /// </returns>
        public ( string Value, string _Source ) GetRONumberOrFallbackForDisplay ()
            {
            // Priority order decides the source: repair order number first, then invoice, then
            // estimate. The first one that passes IsSet wins, even if the later ones are also set.
            // RepairOrderNumber has a public setter, so it is checked here despite the
            // constructor's null check.
            if ( RepairOrderNumber.IsSet() )
                {
                // Trim, strip leading zeros, then trim again so spaces exposed by the zero strip
                // are removed. For example, " 00 12 " becomes "12". A value made only of zeros,
                // such as "000", yields an empty string that is still tagged roNumber.
                string roNumber = RepairOrderNumber.Trim().TrimStart( '0' ).Trim();
                return ( roNumber, "roNumber" );
                }

            if ( InvoiceNumber.IsSet() )
                {
                // Same cleanup, with a prefix so the fallback source is visible in the display.
                // For example, "0042" gives "INV#42".
                string invoiceNumber = "INV#" + InvoiceNumber.Trim().TrimStart( '0' ).Trim();
                return ( invoiceNumber, "invNumber" );
                }

            if ( EstimateNumber.IsSet() )
                {
                // Same cleanup with the estimate prefix. For example, "007" gives "EST#7".
                string estimateNumber = "EST#" + EstimateNumber.Trim().TrimStart( '0' ).Trim();
                return ( estimateNumber, "estNumber" );
                }

            // The source is empty rather than null here, so callers can read the second item
            // without a null check. The value is null.
            return ( null, string.Empty );
            }
        }

    /// <summary>
    /// Extension methods on those DTOs.
    /// </summary>
    public static class VelsaVelDtoExtensions
        {
        /// <summary>
        /// The result has Kind Utc. For example, 3600 gives one hour past the Unix epoch.
        /// FromUnixTimeSeconds throws ArgumentOutOfRangeException for seconds outside the range
        /// DateTimeOffset supports. An out-of-range timestamp therefore throws from its AsDate
        /// property and from GetMaxDate.
        /// </summary>
        internal static DateTime? ToDateTimeFromUnixTimeSeconds ( long? value )
            {
            return value.HasValue
                ? DateTimeOffset.FromUnixTimeSeconds( value.Value ).UtcDateTime
                : (DateTime?)null;
            }

        /// <summary>
        /// This is a lazy iterator, so the AsDate conversions, and any exception they throw, happen
        /// during enumeration, not at the call. Both appointment fields are included. Null entries
        /// are skipped, so only populated dates reach the caller.
        /// </summary>
        static IEnumerable<DateTime> GetAllDateTimeValues ( RepairOrderDto dto )
            {
            var dates = new[]
                {
                dto.AppointmentAtAsDate,
                dto.DateCreatedAsDate,
                dto.DateDueAsDate,
                dto.DateAppointmentAsDate,
                dto.DateArrivedAsDate,
                dto.DateFinishedAsDate,
                dto.DatePaidAsDate,
                dto.DatePromisedAsDate
                };

            foreach ( DateTime? date in dates )
                {
                if ( date.HasValue )
                    {
                    yield return date.Value;
                    }
                }
            }

        /// <summary>
        /// Computes the maximum effective date across all populated date fields for this repair order.
        /// Useful for data freshness reporting and sorting repair orders by their last activity.
        /// </summary>
        /// <param name="dto"> The repair order DTO. </param>
        /// <returns> The maximum date as a UTC DateTime, or null if no dates are available. </returns>
        public static DateTime? GetMaxDate ( this RepairOrderDto dto )
            {
            // Checked here so a null DTO fails at once with ArgumentNullException. Otherwise it
            // would surface as a NullReferenceException once the lazy iterator is enumerated.
            if ( dto == null )
                throw new ArgumentNullException( nameof(dto) );

            // Collect all non-null date values ( converted from Unix timestamps )
            // Find the maximum one
            // Return as UTC DateTime or null if empty

            DateTime maxDate = GetAllDateTimeValues( dto ).DefaultIfEmpty( DateTime.MinValue ).Max();
            // DateTime.MinValue serves as the sentinel for "no populated dates" and maps to null.
            // A timestamp that converts exactly to MinValue (-62135596800 seconds) also comes back
            // as null. Max compares ticks only, which works because every value here is UTC.
            return ( maxDate == DateTime.MinValue ) ? null : maxDate;
            }
        }
    }
