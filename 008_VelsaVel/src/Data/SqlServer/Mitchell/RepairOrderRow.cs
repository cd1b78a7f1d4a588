/*
 * Carries one row of the repair-order query's first result set and maps it onto a
 * Model.RepairOrder. ToRepairOrder copies most columns straight across and turns the integer ids
 * into identifiers through ValueExtensions.ToDalrevoIdentifier. It takes the customer's phone
 * numbers from a dictionary that the caller builds beforehand, keyed by customer id, from the
 * query's second result set. All properties are read-only and set once by the constructor.
 */
using System;
using System.Collections.Generic;

namespace VelsaVel.Data.SqlServer.Mitchell
{
    public class RepairOrderRow
    {
        /// <summary>
        /// Parameters follow the column order of the query's final SELECT, the same order
        /// ReadRepairOrderRowByOrdinal reads at offsets 0 through 24. Only repairOrderId and
        /// repairOrderPhaseId are non-nullable, because vehicle and customer data reach the query
        /// through outer joins.
        /// </summary>
        public RepairOrderRow(
            int repairOrderId,
            int? recordNumberId,
            int? estimateId,
            int repairOrderPhaseId,
            DateTime? scheduleDate,
            DateTime? promiseDate,
            DateTime? timeIn,
            DateTime? timeOut,
            DateTime? datePosted,
            DateTime? printedDate,
            int? custId,
            string firstName,
            string lastName,
            string emailAddress,
            string company,
            string make,
            string model,
            string subModel,
            int? vehicleId,
            int? year,
            string vin,
            string licenseState,
            string license,
            string phase,
            int? odometerIn
        ) {
            this.RepairOrderId = repairOrderId;
            this.RecordNumberId = recordNumberId;
            this.EstimateId = estimateId;
            this.RepairOrderPhaseId = repairOrderPhaseId;
            this.ScheduleDate = scheduleDate;
            this.PromiseDate = promiseDate;
            this.TimeIn = timeIn;
            this.TimeOut = timeOut;
            this.DatePosted = datePosted;
            this.PrintedDate = printedDate;
            this.CustId = custId;
            this.FirstName = firstName;
            this.LastName = lastName;
            this.EmailAddress = emailAddress;
            this.Company = company;
            this.Make = make;
            this.Model = model;
            this.SubModel = subModel;
            this.VehicleId = vehicleId;
            this.Year = year;
            this.Vin = vin;
            this.LicenseState = licenseState;
            this.License = license;
            this.Phase = phase;
            this.OdometerIn = odometerIn;
        }

        public Int32 RepairOrderId { get; }
        public Int32? RecordNumberId { get; }
        public Int32? EstimateId { get; }
        public Int32 RepairOrderPhaseId { get; }
        public DateTime? ScheduleDate { get; }
        public DateTime? PromiseDate { get; }
        public DateTime? TimeIn { get; }
        public DateTime? TimeOut { get; }
        public DateTime? DatePosted { get; }
        public DateTime? PrintedDate { get; }
        /// <summary>
        /// Null when the order has no matching customer row; ToRepairOrder then looks up phones
        /// under the key -1.
        /// </summary>
        public Int32? CustId { get; }
        public String FirstName { get; }
        public String LastName { get; }
        public String EmailAddress { get; }
        public String Company { get; }
        public String Make { get; }
        public String Model { get; }
        public String SubModel { get; }
        public Int32? VehicleId { get; }
        public Int32? Year { get; }
        public String Vin { get; }
        public String LicenseState { get; }
        public String License { get; }
        public String Phase { get; }
        public Int32? OdometerIn { get; }

        /// <summary>
        /// The dictionary must be non-null and is only read; each order receives whatever
        /// TryGetValueOrEmpty returns for its customer id.
        /// </summary>
        public Model.RepairOrder ToRepairOrder(IReadOnlyDictionary<Int32, IReadOnlyList<Model.PhoneNumber>> phonesByCustomerId) {
            if (phonesByCustomerId is null) {
                throw new ArgumentNullException(nameof(phonesByCustomerId));
            }

            // The primary key is the RepairOrderId identifier with the fixed prefix MitchellSql/.
            // Status is the Phase text, which the query fills from its @status parameter rather
            // than from a table, so every row from one call carries the same status. A null CustId
            // becomes the lookup key -1. The phone query only emits rows for non-null customer
            // ids, so that key normally has no entry.
            Model.RepairOrder retval = new Model.RepairOrder(
                primaryKey                   : ValueExtensions.ToDalrevoIdentifier  ( RepairOrderId, false ),
                primaryKeyPrefix             : "MitchellSql/",
                repairOrderNumber            : ValueExtensions.ToDalrevoIdentifier  ( RecordNumberId, false ),
                status                       : Phase,
                customerId                   : ValueExtensions.ToDalrevoIdentifier  ( CustId, false ),
                customerFirstName            : FirstName,
                customerLastName             : LastName,
                vehicleMake                  : Make,
                vehicleModel                 : Model,
                vehicleYear                  : Year,
                vehicleMileage               : OdometerIn,
                customerPhones               : phonesByCustomerId.TryGetValueOrEmpty( CustId ?? -1 ),
                estimateNumber               : ValueExtensions.ToDalrevoIdentifier  ( EstimateId, false ),
                dateAppointment              : ScheduleDate,
                dateArrived                  : TimeIn,
                dateFinished                 : DatePosted,
                datePromised                 : PromiseDate,
                customerBusiness             : Company,
                customerEmail                : EmailAddress,
                vehicleId                    : ValueExtensions.ToDalrevoIdentifier  ( VehicleId, false ),
                vehiclePlateIssuer           : LicenseState,
                vehiclePlate                 : License,
                vehicleVin                   : Vin
            );

            return retval;
        }
    } //end class
} //end ns
