namespace VelsaVel.Data.WebServices.Protractor.Dtos;

using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// This DTO is derived from results returned from Protractor REST endpoints (reverse engineered).
///
/// /Employee/[ID]
///
/// See the work order example in schema.
/// </summary>
public class ProtractorEmployee
{
    /// <summary>
    /// Employee record; fields with no matching property are kept in ExtensionData.
    /// </summary>
    [JsonProperty("ID")]
    public Guid Id { get; set; }

    public string? Type { get; set; }

    public string? Name { get; set; }

    [JsonExtensionData]
    public IDictionary<string, JToken>? ExtensionData { get; set; }
}
