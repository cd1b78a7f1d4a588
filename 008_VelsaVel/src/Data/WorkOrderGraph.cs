/*
 * Wraps one batch of work orders, customers and vehicles together with a QpcToken that orders
 * batches in time. The public WorkOrderGraph exposes the three lists by forwarding to an internal
 * WorkOrderGraphInner, which holds and null-checks them; the inner object alone is what gets
 * serialized when graphs are compared.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using Dalrevo.Welnerex.Dtos;

#nullable enable

namespace VelsaVel.Data
{
    /// <summary>Represents a minimum-complete graph of:<br />
    /// - (1) <see cref="WelnerexWorkOrder_UpDto"/>s &lt;-&gt;<br />
    /// - (1) <see cref="WelnerexCustomer_UpDto"/>s &lt;-&gt;<br />
    /// - (1) <see cref="WelnerexVehicle_UpDto"/>s.<br />
    /// As imported to Welnerex from the provided <see cref="IDataSource"/>.</summary>
    public sealed class WorkOrderGraph
    {
        internal WorkOrderGraph( Int64? qpcToken, WorkOrderGraphInner inner )
        {
            // Without a caller-supplied token the current Stopwatch timestamp is used; these ticks
            // don't go backwards, so a graph built later gets a larger token and counts as newer.
            this.QpcToken = qpcToken ?? Stopwatch.GetTimestamp();
            this.Inner    = inner    ?? throw new ArgumentNullException( nameof(inner) );
        }

        /// <summary>
        /// Kept internal; its serialized JSON is the content compared between graphs.
        /// </summary>
        internal WorkOrderGraphInner Inner { get; }

        /// <a href="https://learn.microsoft.com/en-us/dotnet/api/system.diagnostics.stopwatch.gettimestamp">See: <c>Stopwatch.GetTimestamp()</c></a>
        /// <a href="https://learn.microsoft.com/en-us/dotnet/api/system.diagnostics.stopwatch.frequency">See: <c>Stopwatch.Frequency</c></a>
        public Int64 QpcToken { get; }

        /// <summary>
        /// A total of items across the three lists, for example 2 work orders, 2 customers and 1
        /// vehicle give 5.
        /// </summary>
        public Int32 CountAll => this.WorkOrders.Count + this.Customers.Count + this.Vehicles.Count;

        public IReadOnlyList<WelnerexWorkOrder_UpDto> WorkOrders => this.Inner.WorkOrders;

        public IReadOnlyList<WelnerexCustomer_UpDto>  Customers  => this.Inner.Customers;

        public IReadOnlyList<WelnerexVehicle_UpDto>   Vehicles   => this.Inner.Vehicles;
    }

    /// <summary>Represents a minimum-complete graph of:<br />
    /// - (1) <see cref="WelnerexWorkOrder_UpDto"/>s &lt;-&gt;<br />
    /// - (1) <see cref="WelnerexCustomer_UpDto"/>s &lt;-&gt;<br />
    /// - (1) <see cref="WelnerexVehicle_UpDto"/>s.</summary>
    sealed class WorkOrderGraphInner
    {
        public WorkOrderGraphInner(
            IReadOnlyList<WelnerexWorkOrder_UpDto> workOrders,
            IReadOnlyList<WelnerexCustomer_UpDto> customers,
            IReadOnlyList<WelnerexVehicle_UpDto> vehicles
        )
        {
            this.WorkOrders = workOrders ?? throw new ArgumentNullException( nameof(workOrders) );
            this.Customers = customers ?? throw new ArgumentNullException( nameof(customers) );
            this.Vehicles = vehicles ?? throw new ArgumentNullException( nameof(vehicles) );
        }

        public IReadOnlyList<WelnerexWorkOrder_UpDto> WorkOrders { get; }
        public IReadOnlyList<WelnerexCustomer_UpDto>  Customers  { get; }
        public IReadOnlyList<WelnerexVehicle_UpDto>   Vehicles   { get; }
    }
}
