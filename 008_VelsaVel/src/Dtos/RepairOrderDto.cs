/*
 * Flattens a RepairOrder model into a record of strings, nullable numbers and timestamp values
 * ready for sending. Create copies the model field by field, turns keys and reference numbers into
 * strings and leaves nulls as null. It rebuilds each customer phone as a PhoneNumberDto from its
 * NumberNanp field and sends every DateTime through ToDalrevoUtcSafe, which settles how the
 * DateTimeKind is treated before conversion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sfcd.Utility;
using VelsaVel.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace VelsaVel.Dtos
{
    public class RepairOrderDto
    {
        public string PrimaryKey { get; set; }
        public string PrimaryKeyPrefix { get; set; }
        public string RepairOrderNumber { get; set; }
        public string InvoiceNumber { get; set; }
        public string EstimateNumber { get; set; }
        /// <summary>
        /// Create fills this from the model's MaxDate, not from DateAppointment, which has its own
        /// property below.
        /// </summary>
        public long? AppointmentAt { get; set; }
        public string Status { get; set; }
        public string CustomerId { get; set; }
        public string CustomerReference { get; set; }
        public string CustomerBusiness { get; set; }
        public string CustomerFirstName { get; set; }
        public string CustomerLastName { get; set; }
        public string CustomerEmail { get; set; }
        public string VehicleId { get; set; }
        public string VehicleReference { get; set; }
        public string VehicleMake { get; set; }
        public string VehicleModel { get; set; }
        public int? VehicleYear { get; set; }
        public string VehiclePlateIssuer { get; set; }
        public string VehiclePlate { get; set; }
        public string VehicleVin { get; set; }
        public int? VehicleMileage { get; set; }
        public string VehicleOdometerUnit { get; set; }
        public IReadOnlyList<PhoneNumberDto> CustomerPhones { get; set; }
        public long? DateCreated { get; set; }
        public long? DateDue { get; set; }
        public long? DateAppointment { get; set; }
        public long? DateArrived { get; set; }
        public long? DateFinished { get; set; }
        public long? DatePaid { get; set; }
        public long? DatePromised { get; set; }
        public decimal? TimeActualHours { get; set; }
        public decimal? TimeBilledHours { get; set; }
        public decimal? AmountBilled { get; set; }

        public static RepairOrderDto Create(RepairOrder model)
        {
            // Only a null model is rejected. Null fields inside the model pass through as null.
            if (model == null)
            {
                throw new ArgumentNullException(nameof(model));
            }

            // model.CustomerPhones is used without a null check, so a model whose phone list is
            // null makes Select throw. The PhoneNumberDto constructor also throws for any phone
            // whose Kind or NumberNanp is null.
            return new RepairOrderDto
            {
                PrimaryKey = model.PrimaryKey?.ToString(),
                PrimaryKeyPrefix = model.PrimaryKeyPrefix,
                RepairOrderNumber = model.RepairOrderNumber?.ToString(),
                InvoiceNumber = model.InvoiceNumber?.ToString(),
                EstimateNumber = model.EstimateNumber?.ToString(),
                AppointmentAt = ToDalrevoUtcSafe(model.MaxDate),
                Status = model.Status,
                CustomerId = model.CustomerId?.ToString(),
                CustomerReference = model.CustomerReference?.ToString(),
                CustomerBusiness = model.CustomerBusiness,
                CustomerFirstName = model.CustomerFirstName,
                CustomerLastName = model.CustomerLastName,
                CustomerEmail = model.CustomerEmail,
                VehicleId = model.VehicleId?.ToString(),
                VehicleReference = model.VehicleReference?.ToString(),
                VehicleMake = model.VehicleMake,
                VehicleModel = model.VehicleModel,
                VehicleYear = model.VehicleYear,
                VehiclePlateIssuer = model.VehiclePlateIssuer,
                VehiclePlate = model.VehiclePlate,
                VehicleVin = model.VehicleVin,
                VehicleMileage = model.VehicleMileage,
                CustomerPhones = model.CustomerPhones.Select(p => new PhoneNumberDto(kind: p.Kind, number: p.NumberNanp, notes: p.Notes)).ToList(),
                DateCreated = ToDalrevoUtcSafe(model.DateCreated),
                DateDue = ToDalrevoUtcSafe(model.DateDue),
                DateAppointment = ToDalrevoUtcSafe(model.DateAppointment),
                DateArrived = ToDalrevoUtcSafe(model.DateArrived),
                DateFinished = ToDalrevoUtcSafe(model.DateFinished),
                DatePaid = ToDalrevoUtcSafe(model.DatePaid),
                DatePromised = ToDalrevoUtcSafe(model.DatePromised),
                TimeActualHours = model.TimeActualHours,
                TimeBilledHours = model.TimeBilledHours,
                AmountBilled = model.AmountBilled,
            };
        }

        /// <summary>
        /// Converts a nullable DateTime with ToUnixTimeSeconds and returns null for null. The
        /// conversion depends on Kind: Unspecified values are relabelled as UTC without shifting
        /// the clock value, Utc values are used as they are, and Local values are shifted to UTC
        /// first. For example, 01:00 with Kind Unspecified is converted as 01:00 UTC, while 01:00
        /// Local on a machine at UTC+2 becomes 23:00 UTC on the previous day before conversion.
        /// </summary>
        private static long? ToDalrevoUtcSafe(DateTime? value)
        {
            if (value != null)
            {
                // The arms cover all three DateTimeKind members, so the throwing default arm is
                // reached only for a Kind value outside them.
                return value.Value.Kind switch
                {
                    DateTimeKind.Unspecified
                        //We want the behaviour that all unspecified kinds are assumed to be in UTC
                        //and not have their values converted to UTC.
                        => DateTime.SpecifyKind(value.Value, DateTimeKind.Utc).ToUnixTimeSeconds(),

                    DateTimeKind.Utc => value.Value.ToUnixTimeSeconds(),
                    DateTimeKind.Local => value.Value.ToUniversalTime().ToUnixTimeSeconds(),
                    _ => throw ExhaustiveMatching.ExhaustiveMatch.Failed(value.Value.Kind),
                };
            }
            else
            {
                // A missing date stays null in the DTO instead of becoming a timestamp.
                return null;
            }
        }
    }
}
