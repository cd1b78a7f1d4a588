/*
 * Maps a vehicle record from the JSON API, together with the tire pressure and mileage logs that
 * can be embedded in it, and builds the query pairs for listing vehicles. None of these classes
 * declares a constructor, so Newtonsoft creates each one empty and sets whichever keys appear.
 * Absent keys keep null, zero, false or DateTime.MinValue. Each embedded log can in turn carry a
 * full SMRepairOrder under order, so one vehicle payload can nest orders two levels down.
 * VehicleListParameters appends a customer filter after the shared list pairs.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using VelsaVel.Data.WebServices.ShopMonkey.Types;
using Sfcd.Utility;

namespace VelsaVel.Data.WebServices.ShopMonkey.Dtos {
    /// <summary>
    /// Unlike SMCustomer and SMLocation, every property here, including VehicleId, has a public
    /// setter, so nothing about a vehicle is fixed after deserialization.
    /// </summary>
    public sealed class SMVehicle : BaseDto {
        [JsonProperty("id")]
        public SMVehicleId VehicleId { get; set; }
        [JsonProperty("meta")]
        public JObject Meta { get; set; }
        [JsonProperty("metadata")]
        public JObject Metadata { get; set; }
        [JsonProperty("createdDate")]
        public DateTime CreatedDate { get; set; }
        [JsonProperty("updatedDate")]
        public DateTime? UpdatedDate { get; set; }
        /// <summary>
        /// CompanyId is a plain string here, whereas SMCustomer and SMLocation use SMCompanyId.
        /// </summary>
        [JsonProperty("companyId")]
        public string CompanyId { get; set; }
        [JsonProperty("size")]
        public string Size { get; set; }
        [JsonProperty("type")]
        public string Type { get; set; }
        [JsonProperty("year")]
        public int? Year { get; set; }
        [JsonProperty("make")]
        public string Make { get; set; }
        [JsonProperty("makeId")]
        public int? MakeId { get; set; }
        [JsonProperty("model")]
        public string Model { get; set; }
        [JsonProperty("modelId")]
        public int? ModelId { get; set; }
        [JsonProperty("submodel")]
        public string Submodel { get; set; }
        [JsonProperty("submodelId")]
        public int? SubmodelId { get; set; }
        [JsonProperty("engine")]
        public string Engine { get; set; }
        [JsonProperty("productionDate")]
        public DateTime? ProductionDate { get; set; }
        [JsonProperty("transmission")]
        public string Transmission { get; set; }
        [JsonProperty("drivetrain")]
        public string Drivetrain { get; set; }
        [JsonProperty("vin")]
        public string Vin { get; set; }
        [JsonProperty("color")]
        public string Color { get; set; }
        [JsonProperty("unit")]
        public string Unit { get; set; }
        /// <summary>
        /// Mileage is a nullable double on the vehicle, whereas MileageLog stores an int, and
        /// MileageUnit is kept as a separate string.
        /// </summary>
        [JsonProperty("mileage")]
        public double? Mileage { get; set; }
        [JsonProperty("mileageUnit")]
        public string MileageUnit { get; set; }
        /// <summary>
        /// Odometer is non-nullable, so a payload without the key reads as false.
        /// </summary>
        [JsonProperty("odometer")]
        public bool Odometer { get; set; }
        [JsonProperty("licensePlate")]
        public string LicensePlate { get; set; }
        [JsonProperty("licensePlateState")]
        public string LicensePlateState { get; set; }
        [JsonProperty("licensePlateCountry")]
        public string LicensePlateCountry { get; set; }
        [JsonProperty("note")]
        public string Note { get; set; }
        [JsonProperty("vcdbVehicleId")]
        public string VcdbVehicleId { get; set; }
        /// <summary>
        /// These counts are plain ints and read as 0 when their keys are missing, while the log
        /// lists below stay null rather than empty in that case.
        /// </summary>
        [JsonProperty("ownerCount")]
        public int OwnerCount { get; set; }
        [JsonProperty("orderCount")]
        public int OrderCount { get; set; }
        [JsonProperty("appointmentCount")]
        public int AppointmentCount { get; set; }
        [JsonProperty("tirePressureLogCount")]
        public int TirePressureLogCount { get; set; }
        [JsonProperty("mileageLogCount")]
        public int MileageLogCount { get; set; }
        [JsonProperty("deferredServiceCount")]
        public int DeferredServiceCount { get; set; }
        [JsonProperty("messageCount")]
        public int MessageCount { get; set; }
        [JsonProperty("customPhoto")]
        public bool? CustomPhoto { get; set; }
        [JsonProperty("stockPhoto")]
        public bool? StockPhoto { get; set; }
        /// <summary>
        /// TirePressureLogs and MileageLogs are filled only when the payload embeds them, and each
        /// element is a full log DTO rather than just an id.
        /// </summary>
        [JsonProperty("tirePressureLogs")]
        public List<TirePressureLog> TirePressureLogs { get; set; }
        [JsonProperty("mileageLogs")]
        public List<MileageLog> MileageLogs { get; set; }
    }

    //***** Supplemental Types ******

    public class MileageLog : BaseDto {
        [JsonProperty("id")]
        public string Id { get; set; }
        [JsonProperty("createdDate")]
        public DateTime CreatedDate { get; set; }
        [JsonProperty("updatedDate")]
        public DateTime? UpdatedDate { get; set; }
        [JsonProperty("companyId")]
        public string CompanyId { get; set; }
        [JsonProperty("locationId")]
        public string LocationId { get; set; }
        [JsonProperty("type")]
        public string Type { get; set; }
        [JsonProperty("mileage")]
        public int Mileage { get; set; }
        [JsonProperty("mileageDate")]
        public DateTime? MileageDate { get; set; }
        [JsonProperty("vehicleId")]
        public string VehicleId { get; set; }
        [JsonProperty("orderId")]
        public string OrderId { get; set; }
        /// <summary>
        /// Order holds a nested repair order when the payload includes one. Otherwise it stays null
        /// alongside the plain OrderId string.
        /// </summary>
        [JsonProperty("order")]
        public SMRepairOrder Order { get; set; }
    }

    public class TirePressureLog : BaseDto {
        [JsonProperty("id")]
        public string Id { get; set; }
        [JsonProperty("createdDate")]
        public DateTime CreatedDate { get; set; }
        [JsonProperty("updatedDate")]
        public DateTime? UpdatedDate { get; set; }
        [JsonProperty("companyId")]
        public string CompanyId { get; set; }
        [JsonProperty("locationId")]
        public string LocationId { get; set; }
        [JsonProperty("orderId")]
        public string OrderId { get; set; }
        [JsonProperty("vehicleId")]
        public string VehicleId { get; set; }
        /// <summary>
        /// Each corner pressure is a nullable double, so a missing or null corner stays null
        /// instead of 0.
        /// </summary>
        [JsonProperty("frontLeft")]
        public double? FrontLeft { get; set; }
        [JsonProperty("frontRight")]
        public double? FrontRight { get; set; }
        [JsonProperty("rearLeft")]
        public double? RearLeft { get; set; }
        [JsonProperty("rearRight")]
        public double? RearRight { get; set; }
        [JsonProperty("order")]
        public SMRepairOrder Order { get; set; }
    }

    public class VehicleListParameters : CommonListParameters<VehicleOrderBy> {
        public int? CustomerId { get; set; }
        /// <summary>
        /// Lazily yields every base pair first, then a CustomerId pair only when that filter has a
        /// value, formatted with FmtInv. When CustomerId is null, the output is exactly the base
        /// enumeration.
        /// </summary>
        public override IEnumerable<KeyValuePair<string, string>> Enumerate() {
            foreach (var kvp in base.Enumerate()) {
                yield return kvp;
            }
            if (CustomerId.HasValue) {
                yield return new KeyValuePair<string, string>("CustomerId", CustomerId.Value.FmtInv());
            }
        }
    }
}
