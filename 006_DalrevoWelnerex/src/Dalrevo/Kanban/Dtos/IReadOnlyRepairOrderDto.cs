/*
 * Describes a repair order as a set of read-only getters, grouped into identifiers, scheduling,
 * customer, vehicle, dates, time and money, notes and extension data. It declares no setters or
 * methods, so implementations decide how values are filled and whether they change. Optional
 * scalars are nullable, so a consumer must handle null for each. Values that have no typed
 * property are exposed as Json.NET tokens keyed by string, keeping any nested structure.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace Dalrevo.Kanban.Dtos
{
    /// <summary>
    /// Read-side contract for repair orders coming from a third-party system.
    /// </summary>
    public interface IReadOnlyRepairOrderDto
    {
        // ── Primary key ───────────────────────────────────────────────────────
        string PrimaryKey { get; }
        string PrimaryKeyPrefix { get; }

        // ── Order identifiers ─────────────────────────────────────────────────
        string RepairOrderNumber { get; }
        string InvoiceNumber { get; }
        string EstimateNumber { get; }

        // ── Scheduling ────────────────────────────────────────────────────────
        long? AppointmentAt { get; }

        // ── Status ────────────────────────────────────────────────────────────
        string Status { get; }

        // ── Customer ──────────────────────────────────────────────────────────
        string CustomerId { get; }
        string CustomerReference { get; }
        string CustomerBusiness { get; }
        string CustomerFirstName { get; }
        string CustomerLastName { get; }
        string CustomerEmail { get; }
        /// <summary>
        /// Several phone entries may be held per customer, and the contract does not say whether
        /// "no phones" is an empty list or null.
        /// </summary>
        IReadOnlyList<PhoneNumberDto> CustomerPhones { get; }

        // ── Vehicle ───────────────────────────────────────────────────────────
        string VehicleId { get; }
        string VehicleReference { get; }
        string VehicleMake { get; }
        string VehicleModel { get; }
        /// <summary>
        /// Nullable, so an unknown year or mileage reads as null rather than zero.
        /// </summary>
        int? VehicleYear { get; }
        string VehiclePlateIssuer { get; }
        string VehiclePlate { get; }
        string VehicleVin { get; }
        int? VehicleMileage { get; }
        string VehicleOdometerUnit { get; }

        // ── Dates ─────────────────────────────────────────────────────────────
        long? DateCreated { get; }
        /// <summary>
        /// The contract fixes no unit for these long timestamps, so the implementation defines how
        /// they are read.
        /// </summary>
        long? DateDue { get; }
        long? DateAppointment { get; }
        long? DateArrived { get; }
        long? DateFinished { get; }
        long? DatePaid { get; }
        long? DatePromised { get; }

        // ── Time / financial ──────────────────────────────────────────────────
        decimal? TimeActualHours { get; }
        /// <summary>
        /// Hours and amount are decimals, which keeps fractional values exact when summed.
        /// </summary>
        decimal? TimeBilledHours { get; }
        decimal? AmountBilled { get; }

        // ── Notes ─────────────────────────────────────────────────────────────
        IReadOnlyDictionary<string, string> Notes { get; }

        // ── Unmapped fields ───────────────────────────────────────────────────
        IReadOnlyDictionary<string, JToken> ExtensionData { get; }
    }
}
