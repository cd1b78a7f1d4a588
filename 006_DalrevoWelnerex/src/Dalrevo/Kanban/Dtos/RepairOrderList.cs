/*
 * An immutable JSON model of a named list of repair orders, sent with a shop id, timestamps and
 * client details. Newtonsoft.Json builds it through the annotated constructor, which enforces the
 * required fields. Serialization uses the same property names. Unknown JSON properties are kept in
 * ExtensionData.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dalrevo.Kanban.Dtos;

public sealed class RepairOrderList
{
    /// <summary>
    /// To be used when deserializing JSON.
    /// </summary>
    [JsonConstructor]
    public RepairOrderList(
        [JsonProperty("shopId")]       int shopId,
        [JsonProperty("description")]  string listName,
        [JsonProperty("lastModified")] DateTimeOffset lastModified,
        [JsonProperty("lastUpdate")]   DateTimeOffset lastUpdate,
        [JsonProperty("machine")]      string machine,
        [JsonProperty("mode")]         string mode,
        [JsonProperty("userAgent")]    string userAgent,
        [JsonProperty("clientIP"), JsonConverter(typeof(IPAddressConverter))] IPAddress clientIP,
        [JsonProperty("repairOrders")] IReadOnlyList<RepairOrderDto> repairOrders)
    {
        // Zero and negative shop ids are rejected.
        if (shopId < 1)
        {
            throw new ArgumentOutOfRangeException(nameof(shopId), shopId, "Value cannot be less than 1.");
        }

        ShopId        = shopId;
        // The "description" JSON property fills ListName; a missing or null value throws.
        ListName      = listName  ?? throw new ArgumentNullException(nameof(listName));
        LastModified  = lastModified;
        LastUpdate    = lastUpdate;
        // Machine, Mode and UserAgent are optional and become empty strings when absent.
        Machine       = machine   ?? String.Empty;
        Mode          = mode      ?? String.Empty;
        // IPAddressConverter returns null for text it cannot parse, so a malformed clientIP
        // surfaces here as ArgumentNullException.
        ClientIP      = clientIP  ?? throw new ArgumentNullException(nameof(clientIP));
        UserAgent     = userAgent ?? String.Empty;
        RepairOrders  = repairOrders ?? throw new ArgumentNullException(nameof(repairOrders));
    }


    [JsonProperty("shopId")]       public int ShopId { get; }
    [JsonProperty("description")]  public string ListName { get; }
    [JsonProperty("lastModified")] public DateTimeOffset LastModified { get; }
    [JsonProperty("lastUpdate")]   public DateTimeOffset LastUpdate { get; }
    [JsonProperty("machine")]      public string Machine { get; }
    [JsonProperty("mode")]         public string Mode { get; }
    [JsonProperty("userAgent")]    public string UserAgent { get; }
    [JsonProperty("clientIP"), JsonConverter(typeof(IPAddressConverter))] public IPAddress ClientIP { get; }
    [JsonProperty("repairOrders")] public IReadOnlyList<RepairOrderDto> RepairOrders { get; }


    /// <summary>
    /// Collects JSON properties that match none of the named ones, and they are written back out on
    /// serialization. It has a setter so the serializer can assign it.
    /// </summary>
    [JsonExtensionData]
    public IDictionary<string, JToken> ExtensionData { get; set; }
}
