/*
 * Describes service-package payloads on a work order. The wrapper reads the "ItemCollection"
 * array, and each package carries its inherited Header, ID and extras.
 */
namespace VelsaVel.Data.WebServices.Protractor.Dtos;

using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public sealed class ProtractorServicePackages
{
    /// <summary>
    /// This stays null if the JSON has no "ItemCollection" key.
    /// </summary>
    [JsonProperty("ItemCollection")]
    public List<ProtractorServicePackage>? Items { get; set; }

    [JsonExtensionData]
    public IDictionary<string, JToken>? ExtensionData { get; set; }
}

public sealed class ProtractorServicePackage : ProtractorItem
{
    //// "Chapter": "Concern"
    //// "ServicePackageHeader": { "Description": "AC issue customer states must be vent \r\nand smells like vomit", ...}

    public string? Chapter { get; set; }

    /// <summary>
    /// Chapter holds a category such as "Concern". RepairOrderFactory keeps only those packages
    /// when it builds concerns text.
    /// </summary>
    public int? Rank { get; set; }

    public string? Code { get; set; }

    public ProtractorServicePackageHeaderFooter? ServicePackageHeader { get; set; }

    public string? Url { get; set; }

    public Guid? ServiceCategoryId { get; set; }

    public Guid? ServicePackageTemplateId { get; set; }
}
