/*
 * Defines the keys and status type used to list Protractor work orders by time window, and the
 * plain classes that Json.NET fills from Protractor's GET responses. A ProtractorQuery is built
 * from a status mode and a start and end time. The mode picks both its display text and whether
 * the query asks for Scheduled or InProgress orders. ProtractorRepairOrderStatus.Create wraps such
 * a query with a count, so the query can be recovered from the status later. The remaining classes
 * only hold data, and nested objects and lists are filled through ProtractorHeader,
 * ProtractorItemCollection and the other property types declared below.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using VelsaVel.Model;

namespace VelsaVel.Data.Protractor
{
    // Handles unique identification of pre-defined queries used to retrieve Work Order lists based on different
    // Protractor times of Scheduled and In Progress Work Orders
    class ProtractorQuery
        : IEquatable<ProtractorQuery>
    {
        /// <summary>
        /// Kept for callers, but Mode takes no part in equality or hashing; only the two times and
        /// Type do.
        /// </summary>
        public ProtractorStatusMode Mode           { get; }
        public String          Description    { get; }
        
        public DateTime        StartDateTime  { get; }
        public DateTime        EndDateTime    { get; }
        /// <summary>
        /// Derived from Mode in the constructor: each Scheduled_* mode gives Scheduled and each
        /// InProgress_* mode gives InProgress.
        /// </summary>
        public ProtractorWorkOrdersQuery Type          { get; }

        public ProtractorQuery( ProtractorStatusMode mode, DateTime start, DateTime end )
        {
            this.Mode          = mode;
            // GetDescription runs before GetQueryType, so an unrecognized mode throws
            // ArgumentOutOfRangeException here and no instance is created.
            this.Description   = GetDescription( mode );
            this.StartDateTime = start;
            this.EndDateTime   = end;
            this.Type          = GetQueryType( mode );
        }

        /// <summary>
        /// Both instance overloads delegate to the static Equals, so typed and untyped comparisons
        /// agree. An object of another type becomes null through the as cast and compares unequal.
        /// </summary>
        public Boolean Equals( ProtractorQuery other )
        {
            return ProtractorQuery.Equals( this, other );
        }

        public override Boolean Equals( Object obj )
        {
            return ProtractorQuery.Equals( this, obj as ProtractorQuery );
        }
        
        /// <summary>
        /// Combines exactly the three values that Equals compares, so equal queries always get
        /// equal hash codes and can serve as dictionary or set keys. Starting at 17, the first step
        /// gives 17 * 23 = 391 plus the start time's hash, and each later step multiplies by 23
        /// again. Unchecked lets the products wrap around instead of throwing on overflow.
        /// </summary>
        public override Int32 GetHashCode()
        {
            unchecked
            {
                Int32 hc = 17;
                hc = hc * 23 + this.StartDateTime.GetHashCode();
                hc = hc * 23 + this.EndDateTime.GetHashCode();
                hc = hc * 23 + this.Type.GetHashCode();
                return hc;
            }
        }

        /// <summary>
        /// Two queries are equal when start, end and Type match even if their modes differ. For
        /// example, InProgress_ThisWeek and InProgress_Today built with the same start and end
        /// compare equal.
        /// </summary>
        public static Boolean Equals(ProtractorQuery x, ProtractorQuery y)
        {
            // The same reference, including both being null, counts as equal; after that, a single
            // null makes the pair unequal.
            if( Object.ReferenceEquals( x, y ) ) return true;
            if( x == null || y == null ) return false;

            return x.StartDateTime.Equals( y.StartDateTime )
                && x.EndDateTime.Equals( y.EndDateTime )
                && x.Type == y.Type;
        }

        /// <summary>
        /// Builds the label by joining a status-word resource with a time-span resource, with no
        /// separator added here. For example, Scheduled_ThisWeek gives the Scheduled text followed
        /// by the ThisWeek text.
        /// </summary>
        public static String GetDescription( ProtractorStatusMode mode )
        {
            switch( mode )
            {
                case ProtractorStatusMode.InProgress_ThisYear : return DataResources.Data_Protractor_InProgress + DataResources.Data_Protractor_ThisYear;
                case ProtractorStatusMode.Scheduled_ThisYear  : return DataResources.Data_Protractor_Scheduled + DataResources.Data_Protractor_ThisYear;
                case ProtractorStatusMode.InProgress_ThisMonth: return DataResources.Data_Protractor_InProgress + DataResources.Data_Protractor_ThisMonth;
                case ProtractorStatusMode.Scheduled_ThisMonth : return DataResources.Data_Protractor_Scheduled + DataResources.Data_Protractor_ThisMonth;
                case ProtractorStatusMode.InProgress_ThisWeek : return DataResources.Data_Protractor_InProgress + DataResources.Data_Protractor_ThisWeek;
                case ProtractorStatusMode.Scheduled_ThisWeek  : return DataResources.Data_Protractor_Scheduled + DataResources.Data_Protractor_ThisWeek;
                case ProtractorStatusMode.InProgress_Today    : return DataResources.Data_Protractor_InProgress + DataResources.Data_Protractor_Today;
                case ProtractorStatusMode.Scheduled_Today     : return DataResources.Data_Protractor_Scheduled + DataResources.Data_Protractor_Today;
                default                                  : throw new ArgumentOutOfRangeException( nameof( mode ), mode, "Unrecognized ProtractorStatusMode value." );
            }
        }

        /// <summary>
        /// Collapses the eight time-window modes into the two query kinds. The window itself is
        /// carried by the start and end times, not by the returned value.
        /// </summary>
        private static ProtractorWorkOrdersQuery GetQueryType( ProtractorStatusMode mode )
        {
            switch( mode )
            {
                case ProtractorStatusMode.Scheduled_ThisYear:
                case ProtractorStatusMode.Scheduled_ThisMonth:
                case ProtractorStatusMode.Scheduled_ThisWeek:
                case ProtractorStatusMode.Scheduled_Today:
                    return ProtractorWorkOrdersQuery.Scheduled;

                case ProtractorStatusMode.InProgress_ThisYear:
                case ProtractorStatusMode.InProgress_ThisMonth:
                case ProtractorStatusMode.InProgress_ThisWeek:
                case ProtractorStatusMode.InProgress_Today:
                    return ProtractorWorkOrdersQuery.InProgress;

                default:
                    throw new ArgumentOutOfRangeException( nameof( mode ), mode, "Unrecognized ProtractorStatusMode value." );
            }
        }
    }

    // Derived RepairOrderStatus class for containing additional Protractor information
    class ProtractorRepairOrderStatus
        : RepairOrderStatus
    {
        /// <summary>
        /// The mode's enum name, e.g. "Scheduled_Today", serves as both the database and the config
        /// identifier. Scheduled_Today is the only mode marked as the data source default.
        /// </summary>
        internal static ProtractorRepairOrderStatus Create(ProtractorQuery query, Int32 count)
        {
            return new ProtractorRepairOrderStatus
            (
                query                 : query,
                databaseIdentifier    : query.Mode.ToString(),
                description           : query.Description,
                count                 : count,
                configIdentifier      : query.Mode.ToString(),
                isDataSourceDefault   : query.Mode == ProtractorStatusMode.Scheduled_Today
            );
        }

        /// <summary>
        /// Private, so instances come only from Create, which derives every base field from the
        /// query.
        /// </summary>
        private ProtractorRepairOrderStatus( ProtractorQuery query, String databaseIdentifier, String description, Int32 count, String configIdentifier, Boolean isDataSourceDefault )
            : base( databaseIdentifier, description, count, configIdentifier, isDataSourceDefault )
        {
            this.Query = query;
        }

        /// <summary>
        /// Holds the query that produced this status, so its time range and Type stay available
        /// alongside the count.
        /// </summary>
        internal ProtractorQuery Query { get; }
    }

    // This class is just for deserializing the containers
    // They'll be copied into more sensible C# collections afterward.
    class ProtractorItemCollection<T>
    {
        /// <summary>
        /// Protractor wraps lists in an object holding an ItemCollection array; this property
        /// receives that array and stays null if the key is absent.
        /// </summary>
        public List<T> ItemCollection { get; set; }
    }

    // Rest of this file contains the serializable classes for the Protractor API spec based on what Protractor returns with GET HTTP requests.

    class ProtractorWorkOrder
    {
        /// <summary>
        /// Each field is filled by Json.NET matching a JSON key to the property name; a key missing
        /// from the response leaves the property's default value.
        /// </summary>
        public ProtractorHeader Header                 { get; set; }
        /// <summary>
        /// Pins the JSON key ID to this Id property; the same attribute recurs on each Id below.
        /// </summary>
        [JsonProperty("ID")]
        public Guid        Id                     { get; set; }
        public String      Type                   { get; set; }
        /// <summary>
        /// These times are non-nullable DateTimeOffset values, so a time absent from the response
        /// leaves the type's default value rather than null.
        /// </summary>
        public DateTimeOffset ScheduledTime       { get; set; }
        public DateTimeOffset PromisedTime        { get; set; }
        public DateTimeOffset InvoiceTime         { get; set; }
        /// <summary>
        /// Numbers likewise stay 0 when absent from the response.
        /// </summary>
        public Int32       WorkOrderNumber        { get; set; }
        public Int32       InvoiceNumber          { get; set; }
        public String      PurchaseOrderNumber    { get; set; }
        public ProtractorContact  Contact                { get; set; }
        public ProtractorServiceItem  ServiceItem            { get; set; }
        public ProtractorEmployee ServiceAdvisor         { get; set; }
        public ProtractorEmployee Technician             { get; set; }
        public Decimal     Duration               { get; set; }
        public Int32       InUsage                { get; set; }
        public Int32       OutUsage               { get; set; }
        public String      WorkflowStage          { get; set; }
        public String      SearchString           { get; set; }
        public String      Note                   { get; set; }
        public String      OtherChargeCode        { get; set; }
        public String      Flag                   { get; set; }
        public String      Tags                   { get; set; }
    }

    /// <summary>A base class for the Protractor item.</summary>
    class ProtractorHeader
    {
        [JsonProperty("ID")]
        public Guid Id { get; set; }
        public DateTimeOffset CreationTime { get; set; }
        public DateTimeOffset DeletionTime { get; set; }
        public Boolean DeletionTimeSpecified { get; set; }
        public DateTimeOffset LastModifiedTime { get; set; }
        public String LastModifiedBy { get; set; }
    }

    /// <summary>A collection of contact information for an individual.</summary>
    class ProtractorContact
    {
        public ProtractorHeader Header { get; set; }
        [JsonProperty("ID")]
        public Guid Id { get; set; }
        public String FileAs { get; set; }
        public ProtractorName Name { get; set; }
        public ProtractorAddress Address { get; set; }
        public String Company { get; set; }
        public String Phone1Title { get; set; }
        public String Phone1 { get; set; }
        public String Phone2Title { get; set; }
        public String Phone2 { get; set; }
        public String EmailTitle { get; set; }
        public String Email { get; set; }
        public String PreferredContactMethod { get; set; }
        public String Note { get; set; }
        public Boolean NoEmail { get; set; }
        public Boolean NoPostCard { get; set; }
    }

    /// <summary>
    /// Extends a contact with three extra lists. Each list arrives in Protractor's ItemCollection
    /// wrapper and is typed by a ProtractorItem subclass.
    /// </summary>
    class ProtractorContactDetails : ProtractorContact
    {
        public ProtractorItemCollection<ProtractorContactAdditionalName> AdditionalNames { get; set; }
        public ProtractorItemCollection<ProtractorContactAdditionalPhone> AdditionalPhones { get; set; }
        public ProtractorItemCollection<ProtractorContactAdditionalUri> AdditionalUris { get; set; }
    }

    /// <summary>
    /// Abstract, so Json.NET cannot create it directly; the lists above use the concrete
    /// subclasses, which all share the header, Id and Title declared here.
    /// </summary>
    abstract class ProtractorItem
    {
        /// <summary>
        /// A base class for items used to construct an additional CollectionGroups.
        /// </summary>
        public ProtractorHeader Header { get; set; }
        [JsonProperty("ID")]
        public Guid Id { get; set; }
        public String Title { get; set; }
    }

    /// <summary>
    /// The base Title labels the entry, while the name parts come from BaseFullName.
    /// </summary>
    class ProtractorContactAdditionalName : ProtractorItem
    {
        /// <summary>
        /// An additional name for a contact.
        /// </summary>
        public ProtractorName BaseFullName { get; set; }
    }

    /// <summary>
    /// Phone parts are held as a ProtractorPhoneNumber rather than as one string.
    /// </summary>
    class ProtractorContactAdditionalPhone : ProtractorItem
    {
        /// <summary>
        /// An additional phone number for a contact.
        /// </summary>
        public ProtractorPhoneNumber BasePhoneNumber { get; set; }
    }

    /// <summary>
    /// Type and Address are kept as plain strings; no URI parsing happens here.
    /// </summary>
    class ProtractorContactAdditionalUri : ProtractorItem
    {
        /// <summary>
        /// A URI object that can be used to store arbitrary data.
        /// </summary>
        public String Type { get; set; }
        public String Address { get; set; }
    }

    /// <summary>
    /// Not derived from ProtractorItem, so it carries no Id or header; it appears nested in
    /// contacts and in additional names.
    /// </summary>
    class ProtractorName
    {
        /// <summary>
        /// A shorthand type to store individual parts in an individuals full name.
        /// </summary>
        public String Title { get; set; }
        public String Prefix { get; set; }
        public String FirstName { get; set; }
        public String MiddleName { get; set; }
        public String LastName { get; set; }
        public String Suffix { get; set; }
    }

    /// <summary>
    /// Has its own Id but no header, unlike the contact that contains it.
    /// </summary>
    class ProtractorAddress
    {
        /// <summary>
        /// An address type that contains the individual parts of a given address.
        /// </summary>
        [JsonProperty("ID")]
        public Guid Id { get; set; }
        public String Title { get; set; }
        public String Street { get; set; }
        public String City { get; set; }
        public String Province { get; set; }
        public String PostalCode { get; set; }
        public String Country { get; set; }
    }

    /// <summary>
    /// IsEmpty is read from the response as sent; nothing here computes it from the other parts.
    /// </summary>
    class ProtractorPhoneNumber
    {
        /// <summary>
        /// A shorthand for storing individual parts of a phone number.
        /// </summary>
        public Boolean IsEmpty { get; set; }
        public String Region { get; set; }
        public String AreaCode { get; set; }
        public String PhoneNumber { get; set; }
        public String Extension { get; set; }
    }

    /// <summary>
    /// Its Header sits among the fields rather than first, which does not matter for name-based
    /// JSON matching.
    /// </summary>
    class ProtractorServiceItem
    {
        ///<summary>
        ///A service item represents a service vehicle, including all vehicle information the shop is concerned with.
        ///</summary>
        [JsonProperty("ID")]
        public Guid Id { get; set; }
        public String PlateRegistration { get; set; }
        /// <summary>
        /// Maps the JSON key VIN to Vin.
        /// </summary>
        [JsonProperty("VIN")]
        public String Vin { get; set; }
        public String Unit { get; set; }
        public String Color { get; set; }
        /// <summary>
        /// Year and Usage are non-nullable Int32, so an absent value reads as 0.
        /// </summary>
        public Int32 Year { get; set; }
        public String Make { get; set; }
        public String Model { get; set; }
        public String Submodel { get; set; }
        public String Engine { get; set; }
        public ProtractorHeader Header { get; set; }
        public String Type { get; set; }
        public String Lookup { get; set; }
        public String Description { get; set; }
        public Int32 Usage { get; set; }
        public DateTimeOffset ProductionDate { get; set; }
        public String Note { get; set; }
        public Boolean NoEmail { get; set; }
        public Boolean NoPostCard { get; set; }
        /// <summary>
        /// Maps the JSON key OwnerID to OwnerId.
        /// </summary>
        [JsonProperty("OwnerID")]
        public Guid OwnerId { get; set; }
    }

    /// <summary>
    /// Used for both the service advisor and the technician on a work order.
    /// </summary>
    class ProtractorEmployee
    {
        [JsonProperty("ID")]
        public Guid Id { get; set; }
        public String Type { get; set; }
        public String Name { get; set; }
    }
}
