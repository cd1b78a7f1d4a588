/*
 * Sort choices for TekMetric appointment, customer, repair order and vehicle queries. Each member
 * is mapped by EnumMember to the field name a serializer writes in its place.
 */
using System.Runtime.Serialization;

namespace VelsaVel.Data.WebServices.TekMetric.Dtos;

public enum AppointmentOrderBy
{
  [EnumMember(Value="createdDate")]
  CreatedDate,
  [EnumMember(Value="customer.firstName")]
  CustomerFirstName,
  [EnumMember(Value="customer.lastName")]
  CustomerLastName,
}

public enum CustomersOrderBy
{
  /// <summary>
  /// Customers sort on plain lastName and firstName rather than on normalized names.
  /// </summary>
  [EnumMember(Value="lastName")]
  LastName,
  [EnumMember(Value="firstName")]
  FirstName,
  [EnumMember(Value="email")]
  Email,
}

/// <summary>
/// Direction values are upper case here, unlike the lower-case ShopMonkey enum of the same name.
/// </summary>
public enum OrderByDir
{
  [EnumMember(Value="ASC")]
  Asc,
  [EnumMember(Value="DESC")]
  Desc,
}

public enum RepairOrderOrderBy
{
  [EnumMember(Value="createdDate")]
  CreatedDate,
  /// <summary>
  /// The repair order number sorts under repairOrderNumber, not under number.
  /// </summary>
  [EnumMember(Value="repairOrderNumber")]
  RepairOrderNumber,
  [EnumMember(Value="customer.firstName")]
  CustomerFirstName,
  [EnumMember(Value="customer.lastName")]
  CustomerLastName,
}

public enum VehicleOrderBy
{
  [EnumMember(Value="model")]
  Model,
  [EnumMember(Value="make")]
  Make,
  [EnumMember(Value="vin")]
  Vin,
  [EnumMember(Value="customerId")]
  CustomerId,
}
