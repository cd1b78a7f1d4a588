/*
 * Defines an immutable due-item record that pairs a due date and operation with customer and
 * vehicle details, along with a mutable builder for it. DueItemTemp gathers fields through
 * setters, and ToImmutable hands them to the DueItem constructor. The constructor trims strings,
 * replaces null strings and identifiers with empty values, turns a zero year or mileage into null,
 * and then validates the key. GetPropertyValue and AllPropertyNames expose the fields as text by
 * name for callers that work with property names.
 */
using Meldanor.Utility;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VelsaVel.Model
{
    public class DueItem : ICustomerModel
    {
        /// <summary>
        /// The prefix is followed directly by the key's ToString() result, with no separator
        /// between them.
        /// </summary>
        public string PrimaryKeyForLog => PrimaryKeyPrefix + PrimaryKey.ToString();
        public DalrevoIdentifier PrimaryKey { get; }
        public string PrimaryKeyPrefix { get; }
        public DateTime DueDate { get; }
        public string Operation { get; }
        public string Description { get; }
        public DalrevoIdentifier CustomerId { get; }
        public string? CustomerBusiness { get; }
        public string? CustomerFirstName { get; }
        public string? CustomerLastName { get; }
        public string? CustomerEmail { get; }
        public DalrevoIdentifier? VehicleId { get; }
        public string? VehicleMake { get; }
        public string? VehicleModel { get; }
        public int? VehicleYear { get; }
        public string? VehiclePlateIssuer { get; }
        public string? VehiclePlate { get; }
        public string? VehicleVin { get; }
        public int? VehicleMileage { get; }
        public IReadOnlyList<PhoneNumber> CustomerPhones { get; }
        public DueItem(
            DalrevoIdentifier primaryKey,
            string primaryKeyPrefix,
            DateTime dueDate,
            string operation,
            string description,
            DalrevoIdentifier customerId,
            string? customerBusiness,
            string? customerFirstName,
            string? customerLastName,
            string? customerEmail,
            DalrevoIdentifier? vehicleId,
            string? vehicleMake,
            string? vehicleModel,
            int? vehicleYear,
            string? vehiclePlateIssuer,
            string? vehiclePlate,
            string? vehicleVin,
            int? vehicleMileage,
            IReadOnlyList<PhoneNumber> customerPhones
            )
        {
            // Null strings become empty after trimming, so none of the string? properties holds
            // null after construction. Identifiers fall back to DalrevoIdentifier.Empty.
            PrimaryKey = primaryKey ?? DalrevoIdentifier.Empty;
            PrimaryKeyPrefix = primaryKeyPrefix?.Trim() ?? string.Empty;
            DueDate = dueDate;
            Operation = operation?.Trim() ?? string.Empty;
            Description = description?.Trim() ?? string.Empty;
            CustomerId = customerId ?? DalrevoIdentifier.Empty;
            CustomerBusiness = customerBusiness?.Trim() ?? string.Empty;
            CustomerFirstName = customerFirstName?.Trim() ?? string.Empty;
            CustomerLastName = customerLastName?.Trim() ?? string.Empty;
            CustomerEmail = customerEmail?.Trim() ?? string.Empty;
            VehicleId = vehicleId ?? DalrevoIdentifier.Empty;
            VehicleMake = vehicleMake?.Trim() ?? string.Empty;
            VehicleModel = vehicleModel?.Trim() ?? string.Empty;
            // A year or mileage of 0 is treated as unknown and stored as null: 0 becomes null,
            // while 2015 stays 2015.
            VehicleYear = vehicleYear is null or 0 ? null : vehicleYear;
            VehiclePlateIssuer = vehiclePlateIssuer?.Trim() ?? string.Empty;
            VehiclePlate = vehiclePlate?.Trim() ?? string.Empty;
            VehicleVin = vehicleVin?.Trim() ?? string.Empty;
            VehicleMileage = vehicleMileage is null or 0 ? null : vehicleMileage;
            // Unlike the other arguments, a null phone list throws at once instead of being
            // replaced with a default.
            CustomerPhones = customerPhones ?? throw new ArgumentNullException(nameof(customerPhones));

            // Runs after every assignment, so it checks the trimmed and defaulted values: a prefix
            // of "  " trims to empty and fails.
            Validate();
        }

        /// <summary>
        /// Rejects an item that has no usable key. A blank prefix, or a key that is null or reports
        /// IsEmpty, throws ArgumentException.
        /// </summary>
        private void Validate()
        {
            if (string.IsNullOrWhiteSpace(PrimaryKeyPrefix))
            {
                throw new ArgumentException("PrimaryKeyPrefix must be a non-empty string.");
            }

            if (PrimaryKey == null || PrimaryKey.IsEmpty)
            {
                throw new ArgumentException("PrimaryKey cannot be null or empty.");
            }
        }

        /// <summary>
        /// Returns a field's text by property name, matched case-sensitively. An unknown name gives
        /// null, and a blank string field or a missing year or mileage gives an empty string.
        /// </summary>
        public string? GetPropertyValue(string name)
        {
            switch (name)
            {
                case nameof(PrimaryKey): return PrimaryKey.Text;
                case nameof(PrimaryKeyPrefix): return PrimaryKeyPrefix;
                // Uses the invariant "u" pattern so the text does not depend on the current
                // culture.
                case nameof(DueDate): return DueDate.ToStringInvariant("u");
                case nameof(Operation): return Operation;
                case nameof(Description): return Description;
                case nameof(CustomerId): return CustomerId.Text;
                case nameof(CustomerBusiness): return CustomerBusiness;
                case nameof(CustomerFirstName): return CustomerFirstName;
                case nameof(CustomerLastName): return CustomerLastName;
                case nameof(CustomerEmail): return CustomerEmail;
                case nameof(VehicleId): return VehicleId.Text;
                case nameof(VehicleMake): return VehicleMake;
                case nameof(VehicleModel): return VehicleModel;
                case nameof(VehicleYear): return VehicleYear?.ToStringInvariant() ?? string.Empty;
                case nameof(VehiclePlateIssuer): return VehiclePlateIssuer;
                case nameof(VehiclePlate): return VehiclePlate;
                case nameof(VehicleVin): return VehicleVin;
                case nameof(VehicleMileage): return VehicleMileage?.ToStringInvariant() ?? string.Empty;
                // CustomerName is a computed name that is not listed in AllPropertyNames. It joins
                // the first and last name with a space through StringJoiner.JoinNonempty.
                case "CustomerName": return StringJoiner.JoinNonempty(" ", CustomerFirstName, CustomerLastName);
                default: return null;
            }
        }

        /// <summary>
        /// Lists the 18 stored property names in declaration order, each of which GetPropertyValue
        /// accepts. CustomerPhones and CustomerName are left out.
        /// </summary>
        public static IReadOnlyList<string> AllPropertyNames { get; } = new string?[]
        {
            nameof(PrimaryKey),
            nameof(PrimaryKeyPrefix),
            nameof(DueDate),
            nameof(Operation),
            nameof(Description),
            nameof(CustomerId),
            nameof(CustomerBusiness),
            nameof(CustomerFirstName),
            nameof(CustomerLastName),
            nameof(CustomerEmail),
            nameof(VehicleId),
            nameof(VehicleMake),
            nameof(VehicleModel),
            nameof(VehicleYear),
            nameof(VehiclePlateIssuer),
            nameof(VehiclePlate),
            nameof(VehicleVin),
            nameof(VehicleMileage),
        };
    }

    /// <summary>
    /// A mutable builder with nullable fields. It does no checks itself, so an invalid key surfaces
    /// only when ToImmutable builds the DueItem.
    /// </summary>
    public class DueItemTemp
    {
        public DalrevoIdentifier? PrimaryKey { get; set; }
        public string? PrimaryKeyPrefix { get; set; }
        public DateTime DueDate { get; set; }
        public string? Operation { get; set; }
        public string? Description { get; set; }
        public DalrevoIdentifier? CustomerId { get; set; }
        public string? CustomerBusiness { get; set; }
        public string? CustomerFirstName { get; set; }
        public string? CustomerLastName { get; set; }
        public string? CustomerEmail { get; set; }
        public DalrevoIdentifier? VehicleId { get; set; }
        public string? VehicleMake { get; set; }
        public string? VehicleModel { get; set; }
        public int? VehicleYear { get; set; }
        public string? VehiclePlateIssuer { get; set; }
        public string? VehiclePlate { get; set; }
        public string? VehicleVin { get; set; }
        public int? VehicleMileage { get; set; }
        /// <summary>
        /// Starts as an empty list so callers can add phones without creating the list first.
        /// </summary>
        public List<PhoneNumber> CustomerPhones { get; set; } = new List<PhoneNumber>();

        /// <summary>
        /// Copies the phone list while dropping null entries, so later changes to the builder's
        /// list do not reach the DueItem, and a null list becomes an empty one. Throws
        /// ArgumentException from validation when the prefix is blank or the key is empty.
        /// </summary>
        public DueItem ToImmutable()
            => new DueItem(
                PrimaryKey,
                PrimaryKeyPrefix,
                DueDate,
                Operation,
                Description,
                CustomerId,
                CustomerBusiness,
                CustomerFirstName,
                CustomerLastName,
                CustomerEmail,
                VehicleId,
                VehicleMake,
                VehicleModel,
                VehicleYear,
                VehiclePlateIssuer,
                VehiclePlate,
                VehicleVin,
                VehicleMileage,
                CustomerPhones?.Where(e => e != null)?.ToList() ?? new List<PhoneNumber>());
    }
}
