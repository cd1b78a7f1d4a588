/*
 * Root object of the service JSON file: an object with a "Configurations" array of
 * ServiceActualConfig entries, plus any unknown root properties kept in ExtensionData. Empty and
 * DefaultFileName give callers a ready no-entries instance and the standard file name.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace VelsaVel.Config;

public class ServiceConfigFile
{
    [JsonConstructor]
    public ServiceConfigFile([JsonProperty("Configurations")] IReadOnlyList<ServiceActualConfig> configurations)
    {
        // A JSON file without "Configurations", or with null there, becomes an empty list. Readers
        // can therefore iterate without a null check.
        Configurations = configurations ?? Array.Empty<ServiceActualConfig>();
    }

    static public string DefaultFileName { get; } = "VelsaVelServiceConfiguration.json";

    static public ServiceConfigFile Empty { get; } = new ServiceConfigFile(configurations: default);

    [JsonProperty("Configurations")]
    public IReadOnlyList<ServiceActualConfig> Configurations { get; }

    // preserve unknown properties when parsing and serializing
    [JsonExtensionData]
    public IDictionary<string, JToken?> ExtensionData { get; set; }
}
