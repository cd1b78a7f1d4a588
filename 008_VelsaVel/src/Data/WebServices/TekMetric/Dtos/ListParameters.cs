/*
 * Turns the filters of shop-bound lists into query-string pairs. Each shown Enumerate override
 * yields its base class's pairs first, so "shop" comes first. It then yields its own fields in a
 * fixed order, and unset fields yield nothing. RequestQueryParameters.ToQueryString joins the
 * pairs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.Serialization;

namespace VelsaVel.Data.WebServices.TekMetric.Dtos
{
  /// <summary>
  /// Parameters of the lists that belong to one shop, sent as "shop".
  /// </summary>
  public abstract class ShopListParameters : RequestQueryParameters
  {
    public int? ShopId { get; set; }

    protected override IEnumerable<KeyValuePair<string, string>> Enumerate(bool convertTimeZones)
    {
      // A null ShopId sends no shop filter at all.
      if (ShopId.HasValue)
        yield return new KeyValuePair<string, string>("shop", ShopId.Value.ToString(CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// The EnumMember value of an enum member, e.g. "createdDate" for CreatedDate.
    /// </summary>
    protected static string GetEnumMemberValue<TEnum>(TEnum value) where TEnum : struct, Enum
    {
      var name = value.ToString();
      // The value must be a declared member, since a value with no field of that name makes the
      // attribute lookup throw. A member without EnumMember is sent by its C# name.
      var attribute = (EnumMemberAttribute?)Attribute.GetCustomAttribute(typeof(TEnum).GetField(name)!, typeof(EnumMemberAttribute));
      return attribute?.Value ?? name;
    }
  }

  /// <summary>
  /// Repair-order list: shop, statuses (by status id, one pair each), created-date range, sort and
  /// page size.
  /// </summary>
  public class RepairOrderListParameters : ShopListParameters
  {
    public List<RepairOrderStatusValue> Status { get; } = new List<RepairOrderStatusValue>();

    public DateTimeOffset? StartDate { get; set; }

    public DateTimeOffset? EndDate { get; set; }

    public RepairOrderOrderBy? Sort { get; set; }

    public OrderByDir? SortDirection { get; set; }

    public int? PageSize { get; set; }

    protected override IEnumerable<KeyValuePair<string, string>> Enumerate(bool convertTimeZones)
    {
      foreach (var pair in base.Enumerate(convertTimeZones))
        yield return pair;
      // One pair per list entry, each the status's numeric value. An empty list sends none, and a
      // repeated status is sent twice.
      foreach (var status in Status)
        yield return new KeyValuePair<string, string>("repairOrderStatusId", ((int)status).ToString(CultureInfo.InvariantCulture));
      // Start and end are formatted independently, so either may be sent alone.
      if (StartDate.HasValue)
        yield return new KeyValuePair<string, string>("start", FormatDate(StartDate.Value, convertTimeZones));
      if (EndDate.HasValue)
        yield return new KeyValuePair<string, string>("end", FormatDate(EndDate.Value, convertTimeZones));
      if (Sort.HasValue)
        yield return new KeyValuePair<string, string>("sort", GetEnumMemberValue(Sort.Value));
      if (SortDirection.HasValue)
        yield return new KeyValuePair<string, string>("sortDirection", GetEnumMemberValue(SortDirection.Value));
      if (PageSize.HasValue)
        yield return new KeyValuePair<string, string>("size", PageSize.Value.ToString(CultureInfo.InvariantCulture));
    }
  }

  /// <summary>
  /// Customer, vehicle and appointment lists add nothing, so only the shop filter is sent.
  /// </summary>
  public class CustomerListParameters : ShopListParameters
  {
  }

  public class VehicleListParameters : ShopListParameters
  {
  }

  public class AppointmentListParameters : ShopListParameters
  {
  }
}
