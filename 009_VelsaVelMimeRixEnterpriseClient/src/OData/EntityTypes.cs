using System;
using Microsoft.OData.Client;

namespace VelsaVel.MimeRixEnterpriseClient.OData
{
    /// <summary>
    /// A row of the Sales set: a work order with its customer and vehicle.
    /// </summary>
    [OriginalName("SaleInfo")]
    public class SaleInfo
    {
        public int WoId { get; set; }
        public int WoNumber { get; set; }
        public string WoStatus { get; set; }
        public bool WorkComplete { get; set; }
        public int ShopId { get; set; }
        public DateTimeOffset CreatedOn { get; set; }
        public DateTimeOffset? PromisedOn { get; set; }
        public DateTimeOffset? ScheduledOn { get; set; }
        public int CustomerId { get; set; }
        public string CustomerName { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string CustomerPhone { get; set; }
        public string PrimaryEmail { get; set; }
        public int? VehicleId { get; set; }
        public string Make { get; set; }
        public string Model { get; set; }
        public int Year { get; set; }
        public string LicenseTag { get; set; }
        public string Vin { get; set; }
    }

    /// <summary>
    /// A work-order status and the count of work orders that have it.
    /// </summary>
    [OriginalName("WoStat")]
    public class WoStat
    {
        public string Status { get; set; }
        public int Count { get; set; }
    }

    [OriginalName("WorkOrder")]
    public class WorkOrder
    {
        public int WoNumber { get; set; }
        public string Status { get; set; }
        public int ShopId { get; set; }

        /// <summary>
        /// Navigation property; filled when the query expands it.
        /// </summary>
        public Vehicle Vehicle { get; set; }
    }

    [OriginalName("LineItem")]
    public class LineItem
    {
    }

    [OriginalName("Item")]
    public class Item
    {
    }

    [OriginalName("Vehicle")]
    public class Vehicle
    {
    }

    [OriginalName("Customer")]
    public class Customer
    {
    }

    [OriginalName("Address")]
    public class Address
    {
    }

    /// <summary>
    /// A single address, reached from a customer.
    /// </summary>
    [OriginalName("AddressSingle")]
    public class AddressSingle : DataServiceQuerySingle<Address>
    {
        public AddressSingle(DataServiceContext context, string path)
            : base(context, path)
        {
        }
    }
}
