/*
 * Converts a domain repair order into the Dalrevo web service's repair-order DTO in two steps.
 * RepairOrderDto.Create first derives the fields from the model, then each field is copied into
 * the service's type. Phones are rebuilt one by one as the service's phone DTO, and notes are read
 * from the model itself.
 */
using System;
using System.Linq;

using VelsaVel.Model;

namespace VelsaVel.Dtos
{
    /// <summary>Maps the domain model to the Dalrevo web service's DTOs and back.</summary>
    public static partial class DtoMapping
    {
        /// <summary>
        /// A repair order as the push request carries it: the fields of <see cref="RepairOrderDto.Create"/>,
        /// with the order's phones and notes, in the web service's DTO.
        /// </summary>
        public static Dalrevo.Kanban.Dtos.RepairOrderDto From_ROModel_to_RepairOrderDto(RepairOrder model)
        {
            // Create does all the deriving and this method only copies, so a field Create sets but
            // the initializer below leaves out never reaches the service.
            RepairOrderDto dto = RepairOrderDto.Create(model);

            // The six identity fields go through the service type's constructor. The rest are set
            // in the initializer, and any not named there keep that type's defaults.
            var result = new Dalrevo.Kanban.Dtos.RepairOrderDto(dto.PrimaryKey, dto.PrimaryKeyPrefix, dto.RepairOrderNumber, dto.Status, dto.CustomerId, dto.VehicleId)
            {
                InvoiceNumber = dto.InvoiceNumber,
                EstimateNumber = dto.EstimateNumber,
                AppointmentAt = dto.AppointmentAt,
                CustomerReference = dto.CustomerReference,
                CustomerBusiness = dto.CustomerBusiness,
                CustomerFirstName = dto.CustomerFirstName,
                CustomerLastName = dto.CustomerLastName,
                CustomerEmail = dto.CustomerEmail,
                VehicleReference = dto.VehicleReference,
                VehicleMake = dto.VehicleMake,
                VehicleModel = dto.VehicleModel,
                VehicleYear = dto.VehicleYear,
                VehiclePlateIssuer = dto.VehiclePlateIssuer,
                VehiclePlate = dto.VehiclePlate,
                VehicleVin = dto.VehicleVin,
                VehicleMileage = dto.VehicleMileage,
                VehicleOdometerUnit = dto.VehicleOdometerUnit,
                DateCreated = dto.DateCreated,
                DateDue = dto.DateDue,
                DateAppointment = dto.DateAppointment,
                DateArrived = dto.DateArrived,
                DateFinished = dto.DateFinished,
                DatePaid = dto.DatePaid,
                DatePromised = dto.DatePromised,
                TimeActualHours = dto.TimeActualHours,
                TimeBilledHours = dto.TimeBilledHours,
                AmountBilled = dto.AmountBilled,
            };
            // Each phone becomes a new service PhoneNumberDto with the same kind, number and
            // notes, appended in the order Create produced them.
            result.CustomerPhones.AddRange(dto.CustomerPhones.Select(p => new Dalrevo.Kanban.Dtos.PhoneNumberDto(p.Kind, p.Number, p.Notes)));
            // Notes come straight from the model, not from dto, and are written one by one by key.
            foreach (var note in model.Notes)
                result.Notes[note.Key] = note.Value;

            return result;
        }
    }
}
