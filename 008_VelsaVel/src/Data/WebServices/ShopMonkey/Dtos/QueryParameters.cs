/*
 * Sort and filter choices for ShopMonkey appointment, customer, repair order and vehicle queries.
 * For each member, the EnumMember Value is the string written in place of the member name by a
 * serializer that honours that attribute.
 */
using System.Runtime.Serialization;

namespace VelsaVel.Data.WebServices.ShopMonkey.Dtos;

public enum AppointmentOrderBy
{
  [EnumMember(Value="createdDate")]
  CreatedDate,
  /// <summary>
  /// A dotted value such as customer.firstName points at a field of the related customer.
  /// </summary>
  [EnumMember(Value="customer.firstName")]
  CustomerFirstName,
  [EnumMember(Value="customer.lastName")]
  CustomerLastName,
}

public enum CustomersOrderBy
{
  /// <summary>
  /// Customers sort on normalized name fields, whereas the TekMetric customer enum uses plain
  /// lastName and firstName.
  /// </summary>
  [EnumMember(Value="normalizedLastName")]
  NormalizedLastName,
  [EnumMember(Value="normalizedFirstName")]
  NormalizedFirstName,
  [EnumMember(Value="email")]
  Email,
}

public enum CustomersFilter
{
  [EnumMember(Value="customerType")]
  CustomerType,
  [EnumMember(Value="customer")]
  Customer,
  [EnumMember(Value="createdDate")]
  CreatedDate,
}

/// <summary>
/// Direction values are lower case here, unlike the upper-case TekMetric enum of the same name.
/// </summary>
public enum OrderByDir
{
  [EnumMember(Value="asc")]
  Asc,
  [EnumMember(Value="desc")]
  Desc,
}

public enum RepairOrderOrderBy
{
  [EnumMember(Value="createdDate")]
  CreatedDate,
  [EnumMember(Value="number")]
  Number,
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
