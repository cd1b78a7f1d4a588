/*
 * Gives every Protractor record an optional Header, an ID and a bag for unmapped JSON. The generic
 * wrapper reads the "ItemCollection" array used by list-style payloads.
 */
namespace VelsaVel.Data.WebServices.Protractor.Dtos;

using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public abstract class ProtractorItem
{
    [JsonProperty("Header")]
    public ProtractorHeader? Header { get; set; }

    [JsonProperty("ID")]
    public Guid Id { get; set; }

    [JsonExtensionData]
    public IDictionary<string, JToken>? ExtensionData { get; set; }
}

/// <summary>
/// The T constraint limits collections to Header/ID-bearing items.
/// </summary>
public class ProtractorItemCollection<T> where T : ProtractorItem
{
    [JsonProperty("ItemCollection")]
    public IReadOnlyList<T>? ItemCollection { get; set; }
}
