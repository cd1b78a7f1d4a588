/*
 * Read-only view of a customer with one set of vehicle details and a phone list. Names, email and
 * vehicle fields may be null, while the ids, business name and phones are non-nullable.
 */
using System.Collections.Generic;

namespace VelsaVel.Model;

public interface ICustomerModel
{
  string PrimaryKeyForLog { get; }
  DalrevoIdentifier CustomerId { get; }
  string CustomerBusiness { get; }
  string? CustomerFirstName { get; }
  string? CustomerLastName { get; }
  string? CustomerEmail { get; }
  string? VehicleMake { get; }
  string? VehicleModel { get; }
  int? VehicleYear { get; }
  string? VehiclePlateIssuer { get; }
  string? VehiclePlate { get; }
  string? VehicleVin { get; }
  int? VehicleMileage { get; }
  IReadOnlyList<PhoneNumber> CustomerPhones { get; }
}
