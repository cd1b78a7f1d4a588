/*
 * Holds one repair order as an immutable record of identifiers, dates, hours, billing, customer
 * and vehicle details, and customer phone numbers. The constructor fills optional values with
 * empty defaults, rejects a missing key, prefix, status or phone list, and then calls Validate,
 * which also caches the latest known date. GetPropertyValue and AllPropertyNames expose the fields
 * by name as display strings. Log helpers build identifying text, and static helpers turn raw year
 * values into four-digit years.
 */
using Meldanor.Utility;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace VelsaVel.Model
{
    /// <summary>
    /// Only Status can be reassigned after construction, and only from inside the same assembly.
    /// Notes is mutable as a dictionary.
    /// </summary>
    public class RepairOrder : ICustomerModel
    {
        /// <summary>
        /// Starts empty, and its keys are compared ordinally, so they are case-sensitive.
        /// </summary>
        public Dictionary<string, string> Notes { get; } = new Dictionary<string, string>(StringComparer.Ordinal);

        /// <summary>
        /// Optional identifiers default to DalrevoIdentifier.Empty and optional text to an empty
        /// string. The exceptions are RepairOrderNumber and CustomerEmail, which keep any null they
        /// are given.
        /// </summary>
        public RepairOrder(DalrevoIdentifier primaryKey, string primaryKeyPrefix, DalrevoIdentifier repairOrderNumber,
            string status,
            DalrevoIdentifier customerId, string customerFirstName, string customerLastName,
            DalrevoIdentifier vehicleId, string vehicleMake, string vehicleModel, int? vehicleYear, int? vehicleMileage,
            IReadOnlyList<PhoneNumber> customerPhones,
            DalrevoIdentifier invoiceNumber=null, DalrevoIdentifier estimateNumber=null,
            DateTime? dateCreated=null, DateTime? dateDue=null, DateTime? dateAppointment=null,
            DateTime? dateArrived=null, DateTime? dateFinished=null, DateTime? datePaid=null, DateTime? datePromised=null,
            decimal? timeActualHours=null, decimal? timeBilledHours=null,
            decimal? amountBilled=null,
            DalrevoIdentifier customerReference=null, string customerBusiness=null, string customerEmail=null,
            DalrevoIdentifier vehicleReference=null, string vehiclePlateIssuer=null, string vehiclePlate=null,
            string vehicleVin = null)
        {
            // A null key throws ArgumentNullException. A key whose IsSet is false throws
            // ArgumentException.
            if (!(primaryKey ?? throw new ArgumentNullException(nameof(primaryKey))).IsSet)
                throw new ArgumentException($"Value cannot be empty.", nameof(primaryKey));

            PrimaryKey = primaryKey;
            PrimaryKeyPrefix = primaryKeyPrefix ?? throw new ArgumentNullException(nameof(primaryKeyPrefix));
            RepairOrderNumber = repairOrderNumber;
            InvoiceNumber = invoiceNumber ?? DalrevoIdentifier.Empty;
            EstimateNumber = estimateNumber ?? DalrevoIdentifier.Empty;
            DateCreated = dateCreated;
            DateDue = dateDue;
            DateAppointment = dateAppointment;
            DateArrived = dateArrived;
            DateFinished = dateFinished;
            DatePaid = datePaid;
            DatePromised = datePromised;
            TimeActualHours = timeActualHours;
            TimeBilledHours = timeBilledHours;
            AmountBilled = amountBilled;
            Status = status ?? throw new ArgumentNullException(nameof(status));
            CustomerId = customerId ?? DalrevoIdentifier.Empty;
            CustomerReference = customerReference ?? DalrevoIdentifier.Empty;
            CustomerBusiness = customerBusiness ?? string.Empty;
            CustomerFirstName = customerFirstName ?? string.Empty;
            CustomerLastName = customerLastName ?? string.Empty;
            CustomerEmail = customerEmail;
            VehicleId = vehicleId ?? DalrevoIdentifier.Empty;
            VehicleReference = vehicleReference ?? DalrevoIdentifier.Empty;
            VehicleMake = vehicleMake ?? string.Empty;
            VehicleModel = vehicleModel ?? string.Empty;
            // A year or mileage of 0 is stored as null, treating zero as "unknown"; other values
            // are kept as given.
            VehicleYear = (vehicleYear is not 0) ? vehicleYear : null;
            VehiclePlateIssuer = vehiclePlateIssuer ?? String.Empty;
            // The plate and VIN are upper-cased with the invariant culture, so casing does not
            // depend on the current culture.
            VehiclePlate = vehiclePlate?.ToUpperInvariant() ?? string.Empty;
            VehicleVin = vehicleVin?.ToUpperInvariant()?? string.Empty;
            VehicleMileage = (vehicleMileage is not 0) ? vehicleMileage : null;
            CustomerPhones = customerPhones ?? throw new ArgumentNullException(nameof(customerPhones));

            // Must run after every date is assigned, because it computes MaxDate from them.
            Validate();
        }

        public DalrevoIdentifier PrimaryKey { get; }
        public string PrimaryKeyPrefix { get; }
        public DalrevoIdentifier RepairOrderNumber { get; }
        public DalrevoIdentifier InvoiceNumber { get; }
        public DalrevoIdentifier EstimateNumber { get; }
        public DateTime? DateCreated { get; }
        public DateTime? DateDue { get; }
        public DateTime? DateAppointment { get; }
        public DateTime? DateArrived { get; }
        public DateTime? DateFinished { get; }
        public DateTime? DatePaid { get; }
        public DateTime? DatePromised { get; }
        public decimal? TimeActualHours { get; }
        public decimal? TimeBilledHours { get; }
        public decimal? AmountBilled { get; }
        public string Status { get; internal set; }
        public DalrevoIdentifier CustomerId { get; }
        public DalrevoIdentifier CustomerReference { get; }
        public string CustomerBusiness { get; }
        public string CustomerFirstName { get; }
        public string CustomerLastName { get; }
        public string? CustomerEmail { get; }
        public DalrevoIdentifier VehicleId { get; }
        public DalrevoIdentifier VehicleReference { get; }
        public string VehicleMake { get; }
        public string VehicleModel { get; }
        public int? VehicleYear { get; }
        public string VehiclePlateIssuer { get; }
        public string VehiclePlate { get; }
        public string VehicleVin { get; }
        public int? VehicleMileage { get; }
        public IReadOnlyList<PhoneNumber> CustomerPhones { get; }

        /// <summary>
        /// Rechecks the prefix for whitespace-only text, which the null check in the constructor
        /// lets through, and rechecks that the key is not empty.
        /// </summary>
        private void Validate()
        {
            if (string.IsNullOrWhiteSpace(PrimaryKeyPrefix))
                throw new ArgumentException($"{nameof(PrimaryKeyPrefix)} must be a non-empty string.");

            if (this.PrimaryKey is null || this.PrimaryKey.IsEmpty)
                throw new ArgumentException($"{nameof(PrimaryKey)} cannot be null or empty.");

            // The latest of the seven dates, or null when all of them are null.
            MaxDate = GetDates().Any() ? GetDates().Max() : (DateTime?)null;
        }

        /// <summary>
        /// Maps a property name to display text. Missing values give an empty string, while an
        /// unknown name gives null, so callers can tell the two apart. Dates and decimals use the
        /// current culture, while year and mileage go through FmtInv. The extra name "CustomerName"
        /// joins the first and last names through StringJoiner.JoinPresent; it is not listed in
        /// AllPropertyNames.
        /// </summary>
        public string? GetPropertyValue(string name) => name switch
        {
            nameof(this.PrimaryKey) => this.PrimaryKey.Text,
            nameof(this.PrimaryKeyPrefix) => this.PrimaryKeyPrefix,
            nameof(this.RepairOrderNumber) => this.RepairOrderNumber?.Text ?? String.Empty,
            nameof(this.InvoiceNumber) => this.InvoiceNumber?.Text ?? String.Empty,
            nameof(this.EstimateNumber) => this.EstimateNumber?.Text ?? String.Empty,
            nameof(this.DateCreated) => this.DateCreated?.ToString(CultureInfo.CurrentCulture) ?? String.Empty,
            nameof(this.DateDue) => this.DateDue?.ToString(CultureInfo.CurrentCulture) ?? String.Empty,
            nameof(this.DateAppointment) => this.DateAppointment?.ToString(CultureInfo.CurrentCulture) ?? String.Empty,
            nameof(this.DateArrived) => this.DateArrived?.ToString(CultureInfo.CurrentCulture) ?? String.Empty,
            nameof(this.DateFinished) => this.DateFinished?.ToString(CultureInfo.CurrentCulture) ?? String.Empty,
            nameof(this.DatePaid) => this.DatePaid?.ToString(CultureInfo.CurrentCulture) ?? String.Empty,
            nameof(this.DatePromised) => this.DatePromised?.ToString(CultureInfo.CurrentCulture) ?? String.Empty,
            nameof(this.TimeActualHours) => this.TimeActualHours?.ToString(CultureInfo.CurrentCulture) ?? String.Empty,
            nameof(this.TimeBilledHours) => this.TimeBilledHours?.ToString(CultureInfo.CurrentCulture) ?? String.Empty,
            nameof(this.AmountBilled) => this.AmountBilled?.ToString(CultureInfo.CurrentCulture) ?? String.Empty,
            nameof(Status) => Status,
            nameof(CustomerId) => this.CustomerId?.Text ?? String.Empty,
            nameof(CustomerReference) => this.CustomerReference?.Text ?? String.Empty,
            nameof(CustomerBusiness) => this.CustomerBusiness ?? String.Empty,
            nameof(CustomerFirstName) => this.CustomerFirstName ?? String.Empty,
            nameof(CustomerLastName) => this.CustomerLastName ?? String.Empty,
            nameof(CustomerEmail) => this.CustomerEmail ?? String.Empty,
            nameof(VehicleId) => this.VehicleId?.Text ?? String.Empty,
            nameof(VehicleReference) => this.VehicleReference?.Text ?? String.Empty,
            nameof(VehicleMake) => this.VehicleMake ?? String.Empty,
            nameof(VehicleModel) => this.VehicleModel ?? String.Empty,
            nameof(VehicleYear) => this.VehicleYear?.FmtInv() ?? String.Empty,
            nameof(VehiclePlateIssuer) => this.VehiclePlateIssuer ?? String.Empty,
            nameof(VehiclePlate) => this.VehiclePlate ?? String.Empty,
            nameof(VehicleVin) => this.VehicleVin ?? String.Empty,
            nameof(VehicleMileage) => this.VehicleMileage?.FmtInv() ?? String.Empty,
            "CustomerName" => StringJoiner.JoinPresent(" ", this.CustomerFirstName, this.CustomerLastName),
            _ => null
        };

        /// <summary>
        /// The prefix is placed directly in front of the key's text with no separator.
        /// </summary>
        public string PrimaryKeyForLog => PrimaryKeyPrefix + PrimaryKey.ToString();

        /// <summary>
        /// Gives the key alone when the order number has the same text ignoring case. Otherwise it
        /// appends the order number: key "A100" with order "5521" gives "A100 (RO: 5521)". A null
        /// order number never matches, so it produces "A100 (RO: )".
        /// </summary>
        public string GetPrimaryKeyAndOrderNumberForLog()
        {
            DalrevoIdentifier primaryKey = this.PrimaryKey;
            DalrevoIdentifier? altId = this.RepairOrderNumber;

            string primaryKeyText = primaryKey.ToString();
            string? altIdText = altId?.ToString();

            return StringComparer.OrdinalIgnoreCase.Equals(primaryKeyText, altIdText)
                ? primaryKeyText
                : $"{primaryKeyText} (RO: {altIdText})";
        }

        /// <summary>
        /// Turns a numeric year into a full year, or null. 1800 to 2299 is kept as is, 1 to 29
        /// becomes 20xx (7 gives 2007), and 30 to 99 becomes 19xx (85 gives 1985). Zero, negatives,
        /// 100 to 1799 and 2300 or more all give null.
        /// </summary>
        public static int? GetVehicleYear(int? yearInt)
        {
            if (yearInt is null)
                return null;

            if (yearInt >= 1800 && yearInt < 2300)
                return yearInt;

            if (yearInt >= 1 && yearInt <= 29)
                return 2000 + yearInt.Value;

            if (yearInt >= 30 && yearInt <= 99)
                return 1900 + yearInt.Value;

            return null;
        }

        /// <summary>
        /// Parses a year from text; anything other than 1 to 4 plain digits after trimming gives
        /// null.
        /// </summary>
        public static int? GetVehicleYear(string yearText)
        {
            if (string.IsNullOrWhiteSpace(yearText))
                return null;
            yearText = yearText.Trim();

            // Signs, spaces inside the text and decimal points all fail this test, so int.Parse
            // below only receives digit strings.
            if (!yearText.All(c => char.IsDigit(c)))
                return null;

            // A three-digit year is accepted only when it starts with '9' or '0', and that first
            // digit is dropped: "985" becomes "85" (1985) and "015" becomes "15" (2015). Any other
            // three-digit text gives null.
            if (yearText.Length == 3)
            {
                if (yearText[0] == '9' || yearText[0] == '0')
                {
                    yearText = yearText.Substring(1);
                }
                else
                {
                    return null;
                }
            }

            // Two digits starting with '0', '1' or '2' map to 20xx, and the rest to 19xx: "29"
            // gives 2029 and "30" gives 1930. This uses the same cutoff as the integer overload.
            if (yearText.Length == 2)
            {
                var shortYearInt = int.Parse(yearText, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture);
                if (yearText[0] == '0' || yearText[0] == '1' || yearText[0] == '2')
                {
                    return 2000 + shortYearInt;
                }
                else
                {
                    return 1900 + shortYearInt;
                }
            }
            else if (yearText.Length == 4)
            {
                // Four digits are returned without a range check, so "0500" yields 500.
                return int.Parse(yearText, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture);
            }
            else if (yearText.Length == 1)
            {
                // A single digit is always read as 200x, for example "7" gives 2007.
                var shortYearInt = int.Parse(yearText, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture);
                return 2000 + shortYearInt;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Set once by Validate during construction and never changed afterward.
        /// </summary>
        public DateTime? MaxDate { get; private set; }

        /// <summary>
        /// Yields only the non-null dates, in declaration order. An empty sequence means MaxDate
        /// stays null.
        /// </summary>
        private IEnumerable<DateTime> GetDates()
        {
            if (this.DateCreated is not null) { yield return this.DateCreated.Value; }
            if (this.DateDue is not null) { yield return this.DateDue.Value; }
            if (this.DateAppointment is not null) { yield return this.DateAppointment.Value; }
            if (this.DateArrived is not null) { yield return this.DateArrived.Value; }
            if (this.DateFinished is not null) { yield return this.DateFinished.Value; }
            if (this.DatePaid is not null) { yield return this.DatePaid.Value; }
            if (this.DatePromised is not null) { yield return this.DatePromised.Value; }
        }

        /// <summary>
        /// Same dates and order as GetDates, each paired with its property name. The names are
        /// valid keys for GetPropertyValue.
        /// </summary>
        public IEnumerable<(string Name, DateTime Date)> GetLabelledDates()
        {
            if (this.DateCreated is not null) { yield return (nameof(this.DateCreated), this.DateCreated.Value); }
            if (this.DateDue is not null) { yield return (nameof(this.DateDue), this.DateDue.Value); }
            if (this.DateAppointment is not null) { yield return (nameof(this.DateAppointment), this.DateAppointment.Value); }
            if (this.DateArrived is not null) { yield return (nameof(this.DateArrived), this.DateArrived.Value); }
            if (this.DateFinished is not null) { yield return (nameof(this.DateFinished), this.DateFinished.Value); }
            if (this.DatePaid is not null) { yield return (nameof(this.DatePaid), this.DatePaid.Value); }
            if (this.DatePromised is not null) { yield return (nameof(this.DatePromised), this.DatePromised.Value); }
        }

        /// <summary>
        /// Lists the names GetPropertyValue resolves, in declaration order. It leaves out the
        /// computed "CustomerName", Notes and MaxDate.
        /// </summary>
        public static IReadOnlyList<string> AllPropertyNames { get; } = [
            nameof(PrimaryKey),
            nameof(PrimaryKeyPrefix),
            nameof(RepairOrderNumber),
            nameof(InvoiceNumber),
            nameof(EstimateNumber),
            nameof(DateCreated),
            nameof(DateDue),
            nameof(DateAppointment),
            nameof(DateArrived),
            nameof(DateFinished),
            nameof(DatePaid),
            nameof(DatePromised),
            nameof(TimeActualHours),
            nameof(TimeBilledHours),
            nameof(AmountBilled),
            nameof(Status),
            nameof(CustomerId),
            nameof(CustomerReference),
            nameof(CustomerBusiness),
            nameof(CustomerFirstName),
            nameof(CustomerLastName),
            nameof(CustomerEmail),
            nameof(VehicleId),
            nameof(VehicleReference),
            nameof(VehicleMake),
            nameof(VehicleModel),
            nameof(VehicleYear),
            nameof(VehiclePlateIssuer),
            nameof(VehiclePlate),
            nameof(VehicleVin),
            nameof(VehicleMileage),
        ];
    }
}
