using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using VelsaVel.Data.SqlServer;
using VelsaVel.Model;
using Sfcd.Utility;

namespace VelsaVel.Data.SqlServer.ROWriter {
    /// <summary>
    /// Maps repair order rows into the common RepairOrder model, and holds the phone number helpers
    /// that mapping uses.
    /// </summary>
    public static class RepairOrdersRowUtility {
        /// <summary>
        /// Prefix passed with each RepairOrder so its keys are told apart from keys built by other
        /// readers.
        /// </summary>
        public static string PKPrefix => "ROWSql/";

        /// <summary>
        /// Both arguments must be non-null. Names are cleaned only to derive the business name; the
        /// customer first and last names passed on are the raw row values.
        /// </summary>
        public static RepairOrder ToRepairOrder(
            this WorkOrdersRow @this,
            PhoneFields phonesRow) {
            if (@this == null) {
                throw new ArgumentNullException(nameof(@this));
            }
            else if (phonesRow == null) {
                throw new ArgumentNullException(nameof(phonesRow));
            }

            string firstName = ROWriterUtility.ROClean(@this.CustomerFname);
            string lastName = ROWriterUtility.ROClean(@this.CustomerLname);
            string bName = ROWriterUtility.ROClean(@this.CustomerBname);
            // Uses the cleaned names, which are never null because ROClean turns null into an
            // empty string; GetBusinessName relies on that when it reads bName.Length.
            string businessName = ROWriterUtility.GetBusinessName(firstName, lastName, bName);
            var repairOrderId = @this.RoRowGuid.ToDalrevoIdentifier();
            var repairOrderPkPrefix = PKPrefix;
            var repairOrderNumber = @this.RO_RO_NO.ToNumericDalrevoIdentifier();
            // A null status is passed on as an empty string rather than null.
            var repairOrderStatus = @this.RoStatus ?? string.Empty;
            var customerFirstName = @this.CustomerFname;
            var customerLastName = @this.CustomerLname;
            var vehicleMake = @this.VehicleMake;
            var vehicleModel = @this.VehicleModel;
            int? vehicleModelYear = @this.VehicleYear.ToVehicleModelYear();
            int? vehicleOdometer = @this.RoMilage.ToVehicleOdometer();
            IReadOnlyList<PhoneNumber> customerPhoneNumbers = GetROWriterPhoneNumbers(@this, phonesRow);
            DateTime? repairOrderCreated = @this.RoCreated;
            DateTime? repairOrderDeliveredOn = @this.RoRodate;
            DateTime? repairOrderArrivedOn = @this.RoArrived;
            DateTime? repairOrderClosedDate = @this.RoPayDate;
            DateTime? repairOrderPromisedDate = @this.RoPromised;
            var customerId = @this.CustomerRowGuid.ToDalrevoIdentifier();
            var customerFName = customerFirstName;
            var customerLName = customerLastName;
            var customerNumber = @this.RoCustNo.ToNumericDalrevoIdentifier();
            var customerBusinessName = businessName;
            // Takes the first email that Coalesce accepts, checking 1, then 2, then 3.
            var customerEmailAddress = StringExtensions.Coalesce(
                StringExtensions.Coalesce(@this.CustomerEmail1, @this.CustomerEmail2),
                @this.CustomerEmail3);
            var vehicleId = DalrevoIdentifier.FromGuid(@this.VehicleRowGuid);
            var vehicleMakeU = vehicleMake;
            var vehicleModelU = vehicleModel;
            int? vehicleModelYearU = vehicleModelYear;
            int? vehicleOdometerU = vehicleOdometer;
            IReadOnlyList<PhoneNumber> customerPhoneNumbersU = customerPhoneNumbers;
            DateTime? repairOrderCreatedU = repairOrderCreated;
            var vehicleNumber = DalrevoIdentifier.FromText(@this.RoVehNo);
            var vehicleStateU = @this.VehicleState;
            var vehicleLicenseU = @this.VehicleLicense;
            var vehicleVinU = @this.VehicleVin;
            // The model has no promised range, started-on date, deductible, estimated cost or
            // total sale price. RoRodate goes in as the finished (delivered) date, and RoPayDate as
            // the paid (closed) date.
            return new RepairOrder(
                repairOrderId,
                repairOrderPkPrefix,
                repairOrderNumber,
                repairOrderStatus,
                customerId,
                customerFName,
                customerLName,
                vehicleId,
                vehicleMakeU,
                vehicleModelU,
                vehicleModelYearU,
                vehicleOdometerU,
                customerPhoneNumbersU,
                dateCreated: repairOrderCreatedU,
                dateFinished: repairOrderDeliveredOn,
                dateArrived: repairOrderArrivedOn,
                datePaid: repairOrderClosedDate,
                datePromised: repairOrderPromisedDate,
                customerReference: customerNumber,
                customerBusiness: customerBusinessName,
                customerEmail: customerEmailAddress,
                vehicleReference: vehicleNumber,
                vehiclePlateIssuer: vehicleStateU,
                vehiclePlate: vehicleLicenseU,
                vehicleVin: vehicleVinU);
        }

        /// <summary>
        /// The ROWriter data includes multiple points of failure relating to nulls in phone
        /// numbers. This method works around those to translate the mapped RO phone numbers
        /// into a list of the phone numbers that are present.
        /// </summary>
        private static IReadOnlyList<PhoneNumber> GetROWriterPhoneNumbers(
            WorkOrdersRow ro,
            PhoneFields phones) {
            if (ro == null) {
                throw new ArgumentNullException(nameof(ro));
            }
            else if (phones == null) {
                throw new ArgumentNullException(nameof(phones));
            }

            // The slot number n must match the field set passed, so each slot is paired with its
            // own Phone1 to Phone6 value. Slots whose fields are all blank come back as null.
            var customerPhoneNumbers = new PhoneNumber[] {
                phones.CreateROWriterPhoneNumber(1, ro.CustomerAc1, ro.CustomerPhone1, ro.CustomerExt1),
                phones.CreateROWriterPhoneNumber(2, ro.CustomerAc2, ro.CustomerPhone2, ro.CustomerExt2),
                phones.CreateROWriterPhoneNumber(3, ro.CustomerAc3, ro.CustomerPhone3, ro.CustomerExt3),
                phones.CreateROWriterPhoneNumber(4, ro.CustomerAc4, ro.CustomerPhone4, ro.CustomerExt4),
                phones.CreateROWriterPhoneNumber(5, ro.CustomerAc5, ro.CustomerPhone5, ro.CustomerExt5),
                phones.CreateROWriterPhoneNumber(6, ro.CustomerAc6, ro.CustomerPhone6, ro.CustomerExt6),
            };

            // Drops the slots left null, so a row with only phone 2 filled gives a one-item list.
            return customerPhoneNumbers.GetPresentCustomerPhones();
        }

        /// <summary>
        /// Creates a phone number from one of the RO's area code, phone and extension field sets,
        /// or returns null when all of them are blank.
        /// </summary>
        /// <param name="n">Value must be 1-6 (inclusive).</param>
        private static PhoneNumber CreateROWriterPhoneNumber(
            this PhoneFields phonesRow,
            int n,
            string ac,
            string phone,
            string ext) {
            // Returns null when area code, phone and extension are all null or whitespace, so an
            // empty slot never becomes a PhoneNumber.
            if (phonesRow == null) {
                throw new ArgumentNullException(nameof(phonesRow));
            }
            else if (StringExtensions.IsNullOrWhiteSpace(ac)
                && StringExtensions.IsNullOrWhiteSpace(phone)
                && StringExtensions.IsNullOrWhiteSpace(ext)) {
                return null;
            }

            // Joins only the parts that are present, e.g. "555" and "1234" give "555-1234", and a
            // missing area code gives just "1234".
            string phoneNumberBase = StringJoiner.JoinPresent("-", ac, phone);
            switch (n) {
                case 1:
                    return PhoneNumber.FromNullableString(phonesRow.Phone1, phoneNumberBase, ext);
                case 2:
                    return PhoneNumber.FromNullableString(phonesRow.Phone2, phoneNumberBase, ext);
                case 3:
                    return PhoneNumber.FromNullableString(phonesRow.Phone3, phoneNumberBase, ext);
                case 4:
                    return PhoneNumber.FromNullableString(phonesRow.Phone4, phoneNumberBase, ext);
                case 5:
                    return PhoneNumber.FromNullableString(phonesRow.Phone5, phoneNumberBase, ext);
                case 6:
                    return PhoneNumber.FromNullableString(phonesRow.Phone6, phoneNumberBase, ext);
            }
            // Reached only when n is outside 1 to 6.
            throw new ArgumentOutOfRangeException(
                nameof(n),
                n,
                "Value must be 1-6 (inclusive).");
        }
    }

    /// <summary>
    /// Cleans the name fields and separates a genuine business name from a copy of the person's
    /// name.
    /// </summary>
    internal static class ROWriterUtility {
        /// <summary>
        /// Spaces, commas, tabs and line breaks, so a leftover ", " separator is trimmed along with
        /// whitespace.
        /// </summary>
        private static readonly char[] _bNameTrimChars = new char[] {
            ' ',
            ',',
            '\t',
            '\r',
            '\n'
        };
        /// <summary>
        /// Matches runs of two or more whitespace characters.
        /// </summary>
        private static readonly Regex _consecutiveWhitespace = new Regex(
            @"\s\s+",
            RegexOptions.Compiled | RegexOptions.CultureInvariant);

        /// <summary>
        /// Null becomes an empty string, so callers never get null back.
        /// </summary>
        public static string ROClean(string name) {
            if (name == null) {
                return string.Empty;
            }

            return name.Trim(_bNameTrimChars);
        }

        /// <summary>
        /// All three arguments must be non-null; bName.Length is read before any other check. An
        /// empty bName returns empty at once.
        /// </summary>
        public static string GetBusinessName(string firstName, string lastName, string bName) {
            if (bName.Length == 0) {
                return string.Empty;
            }

            // BNAME might also contain the concatenated LName/FName data,
            // e.g. BName "LAST, FIRST" for LName "LAST" and FName "FIRST".

            firstName = _consecutiveWhitespace.Replace(firstName, "");
            // Whole runs are removed rather than shrunk to one space, e.g. "A  B" becomes "AB".
            // The same is done to all three names so the comparisons below line up.
            lastName = _consecutiveWhitespace.Replace(lastName, "");
            bName = _consecutiveWhitespace.Replace(bName, "");

            // For last name "SMITH" and first name "JOHN" this gives "SMITH, JOHN"; the match
            // ignores case.
            string concatenatedLfname = lastName + ", " + firstName;
            if (bName.StartsWith(concatenatedLfname, StringComparison.OrdinalIgnoreCase)) {
                // If BName is exactly the same as a concatenation of LName and FName, there is no
                // Business Name.
                if (concatenatedLfname.Length == bName.Length) {
                    // BName "Smith, John" gives an empty business name.
                    return string.Empty;
                }

                // Else it may be a genuine business name, or it may just be a slight difference
                // such as an added second first name.
                string tempBusinessName = bName.Substring(concatenatedLfname.Length)
                    .Trim(_bNameTrimChars);
                // "SMITH, JOHN ACME AUTO" gives "ACME AUTO", and "SMITH, JOHN, JR" gives "JR". The
                // remainder is returned without the first-name check below.
                return tempBusinessName;
            }

            // BName might still start with the last name.
            string concatenatedFname = lastName + ", ";
            // "SMITH, ACME" becomes "ACME" before the first-name check.
            if (bName.StartsWith(concatenatedFname, StringComparison.OrdinalIgnoreCase)) {
                // Normalize to the concatenation we are checking for.
                bName = bName.Substring(concatenatedFname.Length);
            }

            // It seems possible that sometimes the FName is treated as part of the BName for some
            // reason. This might mean a Business RO has part of the BName duplicated into the FName
            // field or the field BName is entirely absorbed by the FName.
            int indexOfBName = firstName.IndexOf(bName, StringComparison.OrdinalIgnoreCase);
            // A business name found inside the first name is treated as a duplicate and dropped.
            // If the stripping above left bName empty, IndexOf returns 0 and the result is empty
            // as well.
            if (indexOfBName > -1) {
                // Ignore BName since it is contained in the FName.
                return string.Empty;
            }

            // Still no matches. Return the BName.
            return bName;
        }
    }
}
