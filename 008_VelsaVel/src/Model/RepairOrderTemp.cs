/*
 * A mutable builder for a RepairOrder: callers set nullable fields one at a time, and ToImmutable
 * then passes them all by name to the RepairOrder constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace VelsaVel.Model
{
    public class RepairOrderTemp
    {
        public DalrevoIdentifier? PrimaryKey { get; set; }
        public string? PrimaryKeyPrefix { get; set; }
        public DalrevoIdentifier? RepairOrderNumber { get; set; }
        public DalrevoIdentifier? InvoiceNumber { get; set; }
        public DalrevoIdentifier? EstimateNumber { get; set; }
        public DateTime? AppointmentAt { get; set; }
        public string? Status { get; set; }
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
        /// Starts as an empty list so phones can be added directly. It can still be set to null,
        /// which ToImmutable turns into an empty list.
        /// </summary>
        public List<PhoneNumber> CustomerPhones { get; set; } = new List<PhoneNumber>();

        /// <summary>
        /// Named arguments tie each field to its parameter, so reordering the constructor's
        /// parameters cannot silently swap same-typed values such as the three identifier numbers.
        /// Null phone entries are dropped and the list is copied, and this method does no other
        /// checks of its own.
        /// </summary>
        public RepairOrder ToImmutable()
            => new RepairOrder(
                primaryKey: PrimaryKey,
                primaryKeyPrefix: PrimaryKeyPrefix,
                repairOrderNumber: RepairOrderNumber,
                invoiceNumber: InvoiceNumber,
                estimateNumber: EstimateNumber,
                dateAppointment: AppointmentAt,
                status: Status,
                customerId: CustomerId,
                customerBusiness: CustomerBusiness,
                customerFirstName: CustomerFirstName,
                customerLastName: CustomerLastName,
                customerEmail: CustomerEmail,
                vehicleId: VehicleId,
                vehicleMake: VehicleMake,
                vehicleModel: VehicleModel,
                vehicleYear: VehicleYear,
                vehiclePlateIssuer: VehiclePlateIssuer,
                vehiclePlate: VehiclePlate,
                vehicleVin: VehicleVin,
                vehicleMileage: VehicleMileage,
                customerPhones: CustomerPhones?.Where(e => e != null)?.ToList() ?? new List<PhoneNumber>());
    }
}
