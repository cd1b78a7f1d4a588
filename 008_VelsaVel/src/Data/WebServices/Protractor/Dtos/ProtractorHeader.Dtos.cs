/*
 * Maps the common "Header" block of a Protractor record. Named properties bind to their JSON keys,
 * and any other keys land in ExtensionData through Newtonsoft's extension-data mechanism.
 */
namespace VelsaVel.Data.WebServices.Protractor.Dtos;

using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/*
    "Header": {
      "CreationTime": "2022-12-14T10:06:04.0269975-05:00",
      "LastModifiedBy": "37f0eebf-fa25-49c1-a2b7-61d8c9767ba6",
      "LastModifiedTime": "2022-12-14T16:46:11.5236913-05:00",
      "ID": "4bcdaff0-7a3b-435f-919a-39eafe416c1b",
    },
*/

public class ProtractorHeader
{
    [JsonProperty("ID")]
    public Guid Id { get; set; }

    [JsonProperty("CreationTime")]
    public DateTimeOffset CreationTime { get; set; }

    /// <summary>
    /// When the JSON has no DeletionTime, this stays at default(DateTimeOffset). Read
    /// DeletionTimeSpecified before trusting it.
    /// </summary>
    [JsonProperty("DeletionTime")]
    public DateTimeOffset DeletionTime { get; set; }

    [JsonProperty("DeletionTimeSpecified")]
    public bool DeletionTimeSpecified { get; set; }

    [JsonProperty("LastModifiedTime")]
    public DateTimeOffset LastModifiedTime { get; set; }

    [JsonProperty("LastModifiedBy")]
    public string? LastModifiedBy { get; set; }

    [JsonExtensionData]
    public IDictionary<string, JToken>? ExtensionData { get; set; }
}
