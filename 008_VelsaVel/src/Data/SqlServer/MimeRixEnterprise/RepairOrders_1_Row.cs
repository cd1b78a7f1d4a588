/*
 * Holds one row of the second result set from the repair orders query and turns it into a
 * RepairOrder. The constructor copies each column into a get-only property, so a row never changes
 * after it is built. ToRepairOrder combines the customer's phones from a lookup built over the
 * first result set with the two phone pairs on the row. It also converts the odometer and ids and
 * maps the dates onto the model.
 */
using VelsaVel.Model;
using System;
using System.Collections.Generic;

namespace VelsaVel.Data.SqlServer.MimeRixEnterprise
{
    public class RepairOrders_1_Row
    {
        // RepairOrders_0_Row is the companion collection for phones.
        // Used in MimeRixEnterpriseSqlDataSource.GetRepairOrdersAsync.
        public RepairOrders_1_Row(
            int workOrderId,
            int woNumber,
            string? status,
            DateTime? arrivedOn,
            DateTime? canceledOn,
            DateTime? completedOn,
            DateTime createdOn,
            DateTime? invoicedOn,
            DateTime? originalPrintDate,
            DateTime? promisedOn,
            DateTime? scheduledOn,
            int customerId,
            string? companyName,
            string? firstName,
            string? lastName,
            string? primaryEmail,
            int vehicleId,
            string? make,
            string? model,
            int? year,
            string? licenseState,
            string? licenseTag,
            string? vin,
            double odometerIn,
            string? contactName,
            string? contactPhone,
            string? phoneDescription,
            string? phoneNumber
            )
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

        #region Non-repetitive columns
            /// <summary>
            /// Ids, WoNumber, CreatedOn and OdometerIn are non-nullable, so this type has no way to
            /// hold a missing value in those columns; the other columns may be null.
            /// </summary>
            public int WorkOrderId { get; }
            public int WoNumber { get; }
            public string? Status { get; }

            public DateTime? ArrivedOn { get; }
            public DateTime? CanceledOn { get; }
            public DateTime? CompletedOn { get; }
            public DateTime CreatedOn { get; }
            public DateTime? InvoicedOn { get; }
            public DateTime? OriginalPrintDate { get; }
            public DateTime? PromisedOn { get; }
            public DateTime? ScheduledOn { get; }

            public int CustomerId { get; }
            public string? CompanyName { get; }
            public string? FirstName { get; }
            public string? LastName { get; }
            public string? PrimaryEmail { get; }

            public int VehicleId { get; }
            public string? Make { get; }
            public string? Model { get; }
            public int? Year { get; }
            public string? LicenseState { get; }
            public string? LicenseTag { get; }
            public string? Vin { get; }

            public double OdometerIn { get; }

            public string? ContactName { get; }
            public string? ContactPhone { get; }
            public string? PhoneDescription { get; }
            public string? PhoneNumber { get; }
        #endregion

        /// <summary>
        /// Throws ArgumentNullException on a null map. The map is shared across all rows of one
        /// GetRepairOrdersAsync call, so it is only read here and never changed.
        /// </summary>
        public RepairOrder ToRepairOrder(IReadOnlyDictionary<int, IReadOnlyList<PhoneNumber>> phonesByCustomerId)
        {
            if (phonesByCustomerId is null)
            {
                throw new ArgumentNullException(nameof(phonesByCustomerId));
            }

            // The explicit double-to-decimal cast throws OverflowException for NaN, infinity or
            // values beyond decimal's range. Example: 48210.5 becomes 48210.5m.
            decimal decimalOdometer = (decimal)this.OdometerIn;

            // The list is built in a fixed order: the customer's grouped phones first, then the
            // contact phone, then the row's own phone.
            var phoneNumbers = new List<PhoneNumber>();
            IReadOnlyList<PhoneNumber> customerPhoneNumbers = phonesByCustomerId.TryGetValueOrEmpty(this.CustomerId);
            phoneNumbers.AddRange(customerPhoneNumbers);
            // FromNullableString can yield null, which GetRepairOrdersAsync filters out. These two
            // results are added unfiltered, and the whole list goes through
            // GetPresentCustomerPhones before it reaches the model.
            phoneNumbers.Add(VelsaVel.Model.PhoneNumber.FromNullableString(this.ContactName, this.ContactPhone));
            phoneNumbers.Add(VelsaVel.Model.PhoneNumber.FromNullableString(this.PhoneDescription, this.PhoneNumber));

            // Estimates, jobs, amounts, texts and preference are not read by this query, so the
            // model gets none of them.
            RepairOrder ret = new RepairOrder
            (
                primaryKey: this.WorkOrderId.ToDalrevoIdentifier(),
                primaryKeyPrefix: "NapaEnterprise/",
                repairOrderNumber: this.WoNumber.ToDalrevoIdentifier(),
                status: this.Status ?? String.Empty,
                customerId: this.CustomerId.ToDalrevoIdentifier(),
                customerFirstName: this.FirstName,
                customerLastName: this.LastName,
                vehicleId: this.VehicleId.ToDalrevoIdentifier(),
                vehicleMake: this.Make,
                vehicleModel: this.Model!,
                vehicleYear: this.Year,
                vehicleMileage: decimalOdometer.ToVehicleOdometer(),
                customerPhones: phoneNumbers.GetPresentCustomerPhones(),
                dateCreated: new DateTime?(this.CreatedOn),
                dateAppointment: this.ScheduledOn,
                dateArrived: this.ArrivedOn,
                dateFinished: this.CompletedOn,
                datePaid: this.InvoicedOn,
                datePromised: this.PromisedOn,
                amountBilled: null,
                customerBusiness: this.CompanyName,
                customerEmail: this.PrimaryEmail,
                vehiclePlateIssuer: this.LicenseState,
                vehiclePlate: this.LicenseTag,
                vehicleVin: this.Vin
            );

            // The primary key is the work order id behind a fixed prefix, and a null status
            // becomes an empty string. ScheduledOn maps to the appointment date and InvoicedOn to
            // the paid date. CanceledOn and OriginalPrintDate are read but not mapped.
            return ret;
        }
    }
}
