using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Dalrevo.Welnerex.Dtos
{
    /// <summary>
    /// This is the "work order" entity -- the heart and soul of the system.<para></para>
    /// IT DOES NOT CONTAIN ANY REFERENCES TO VEHICLE OR CUSTOMER! The work order plane is only one-way.
    /// Requests on the client to modify a work order from the server will always return the work order DTO in this instance type.<para></para>
    /// Request a collection of serialized work orders.<para></para>
    /// Modify work order(s).<para></para>
    /// Get work order composite (work order, relevant vehicle and customer) snapshots.<para></para>
    /// Etc.
    /// </summary>
    public sealed class WelnerexWorkOrder_UpDto
    {
        /// <summary>
        /// Should always be present.
        /// </summary>
        [JsonProperty("orderNumber")]
        [StringLength(50)]
        public string OrderNumber { get; }

        /// <summary>
        /// Isn't invoiced yet, or printed.
        /// </summary>
        [JsonProperty("isActiveWorkOrder")]
        public bool IsActiveWorkOrder { get; }

        /// <summary>
        /// Every field after OrderNumber and IsActiveWorkOrder is optional, and the constructor
        /// defaults it to null.
        /// </summary>
        [JsonProperty("estimateNo")]
        public string EstimateNo { get; }

        [JsonProperty("invoiceNo")]
        public string InvoiceNo { get; }

        /// <summary>
        /// The odometer readings are nullable decimals. No ordering between OdoIn and OdoOut is
        /// checked, and OdoUnit is free text.
        /// </summary>
        [JsonProperty("odoIn")]
        public decimal? OdoIn { get; }

        [JsonProperty("odoOut")]
        public decimal? OdoOut { get; }

        [JsonProperty("odoUnit")]
        public string OdoUnit { get; }

        /// <summary>
        /// The property is named DatesTimes, but on the wire it is "chrono".
        /// </summary>
        [JsonProperty("chrono")]
        public WelnerexWorkOrder_DatesTimes_UpDto DatesTimes { get; }
        
        [JsonProperty("fromROWriter")]
        public WelnerexWorkOrder_ROWriter_UpDto FromROWriter { get; }

        /// <summary>
        /// A JSON body lacking isActiveWorkOrder binds it as false, which places the order on the
        /// inactive side of WelnerexEntities_UpDto.
        /// </summary>
        [JsonConstructor]
        public WelnerexWorkOrder_UpDto(
              [JsonProperty("orderNumber")] string orderNumber
            , [JsonProperty("isActiveWorkOrder")] bool isActiveWorkOrder
            , [JsonProperty("estimateNo")] string estimateNo = null
            , [JsonProperty("invoiceNo")] string invoiceNo = null
            , [JsonProperty("odoIn")] decimal? odoIn = null
            , [JsonProperty("odoOut")] decimal? odoOut = null
            , [JsonProperty("odoUnit")] string odoUnit = null
            , [JsonProperty("chrono")] WelnerexWorkOrder_DatesTimes_UpDto datesTimes = null
            , [JsonProperty("fromROWriter")] WelnerexWorkOrder_ROWriter_UpDto fromROWriter = null
        )
        {
            // OrderNumber must not be null. Its StringLength(50) is not checked here, so longer
            // values pass the constructor.
            OrderNumber = orderNumber ?? throw new ArgumentNullException(nameof(orderNumber));
            IsActiveWorkOrder = isActiveWorkOrder;
            EstimateNo = estimateNo;
            InvoiceNo = invoiceNo;
            OdoIn = odoIn;
            OdoOut = odoOut;
            OdoUnit = odoUnit;
            DatesTimes = datesTimes;
            FromROWriter = fromROWriter;
        }

        /// <summary>
        /// Keeps undeclared JSON fields across a round trip.
        /// </summary>
        [JsonExtensionData]
        public IDictionary<string, Newtonsoft.Json.Linq.JToken> ExtensionData { get; set; }
    }
}
