/*
 * Compares a service configuration against the desktop one, copies effective settings into a
 * service configuration, and reads and writes the service JSON file. Loading uses
 * DeserializeJsonFromFile and saving uses SerializeToJson. Both share one static serializer, so
 * enum and layout formatting match in both directions. File access runs inside Task.Run so async
 * callers are not blocked on disk I/O. A separate loader turns an existing legacy XML app config
 * into a ServiceActualConfig entry.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using VelsaVel.Config;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace VelsaVel.Config;

public static class ServiceConfigUtility
{
    /// <summary>
    /// Returns problems keyed by property name, and an empty dictionary when nothing is missing or
    /// different. The required-field checks run first. The comparison checks then skip any key
    /// already present, so a missing field is reported once as IsRequiredButMissing. For example, a
    /// service AutoRefreshInterval of null against a desktop value of 60 yields only
    /// IsRequiredButMissing.
    /// </summary>
    public static Dictionary<string, ConfigProblem> ValidateServiceConfiguration(ActualConfig serviceConfig, ActualConfig desktopConfig)
    {
        if (serviceConfig == null)
        {
            throw new ArgumentNullException(nameof(serviceConfig));
        }

        if (desktopConfig == null)
        {
            throw new ArgumentNullException(nameof(desktopConfig));
        }

        var results = new Dictionary<string, ConfigProblem>();

        // IsNullOrEmpty treats a whitespace-only string as present here, unlike the
        // IsNullOrWhiteSpace checks in ServiceActualConfig.Validate.
        if (string.IsNullOrEmpty(serviceConfig.ConnectionString))
        {
            results.Add(nameof(serviceConfig.ConnectionString), ConfigProblem.IsRequiredButMissing);
        }

        if (string.IsNullOrEmpty(serviceConfig.QuickListStatuses))
        {
            results.Add(nameof(serviceConfig.QuickListStatuses), ConfigProblem.IsRequiredButMissing);
        }

        if (string.IsNullOrEmpty(serviceConfig.DalrevoCompanyKey))
        {
            results.Add(nameof(serviceConfig.DalrevoCompanyKey), ConfigProblem.IsRequiredButMissing);
        }

        if (serviceConfig.AutoRefreshEnabled == null)
        {
            results.Add(nameof(serviceConfig.AutoRefreshEnabled), ConfigProblem.IsRequiredButMissing);
        }

        if (serviceConfig.AutoRefreshInterval == null)
        {
            results.Add(nameof(serviceConfig.AutoRefreshInterval), ConfigProblem.IsRequiredButMissing);
        }

        if (serviceConfig.TargetSystem == null)
        {
            results.Add(nameof(serviceConfig.TargetSystem), ConfigProblem.IsRequiredButMissing);
        }

        // The ContainsKey guard also keeps Dictionary.Add from throwing on a duplicate key.
        // Nullable comparison treats null and false as different, while two nulls count as equal.
        if (!results.ContainsKey(nameof(serviceConfig.AutoRefreshEnabled))
            && serviceConfig.AutoRefreshEnabled != desktopConfig.AutoRefreshEnabled)
        {
            results.Add(nameof(desktopConfig.AutoRefreshEnabled), ConfigProblem.IsDifferent);
        }
        if (!results.ContainsKey(nameof(serviceConfig.AutoRefreshInterval))
            && serviceConfig.AutoRefreshInterval != desktopConfig.AutoRefreshInterval)
        {
            results.Add(nameof(desktopConfig.AutoRefreshInterval), ConfigProblem.IsDifferent);
        }
        if (!results.ContainsKey(nameof(serviceConfig.ConnectionString))
            && serviceConfig.ConnectionString != desktopConfig.ConnectionString)
        {
            results.Add(nameof(desktopConfig.ConnectionString), ConfigProblem.IsDifferent);
        }
        // OpErrorPolicy is not among the required checks above, so its key is never present yet
        // and only the value comparison matters. The same holds for the fields after it other than
        // TargetSystem.
        if (!results.ContainsKey(nameof(serviceConfig.OpErrorPolicy))
            && serviceConfig.OpErrorPolicy != desktopConfig.OpErrorPolicy)
        {
            results.Add(nameof(desktopConfig.OpErrorPolicy), ConfigProblem.IsDifferent);
        }
        if (!results.ContainsKey(nameof(serviceConfig.QuickListStatuses))
            && serviceConfig.QuickListStatuses != desktopConfig.QuickListStatuses)
        {
            results.Add(nameof(desktopConfig.QuickListStatuses), ConfigProblem.IsDifferent);
        }
        if (!results.ContainsKey(nameof(serviceConfig.DalrevoCompanyKey))
            && serviceConfig.DalrevoCompanyKey != desktopConfig.DalrevoCompanyKey)
        {
            results.Add(nameof(desktopConfig.DalrevoCompanyKey), ConfigProblem.IsDifferent);
        }
        // Uri's != operator compares the URIs by value, not by reference.
        if (!results.ContainsKey(nameof(serviceConfig.ServiceBaseUri))
            && serviceConfig.ServiceBaseUri != desktopConfig.ServiceBaseUri)
        {
            results.Add(nameof(desktopConfig.ServiceBaseUri), ConfigProblem.IsDifferent);
        }
        if (!results.ContainsKey(nameof(serviceConfig.ShopId))
            && serviceConfig.ShopId != desktopConfig.ShopId)
        {
            results.Add(nameof(desktopConfig.ShopId), ConfigProblem.IsDifferent);
        }
        if (!results.ContainsKey(nameof(serviceConfig.SignalRBaseUri))
            && serviceConfig.SignalRBaseUri != desktopConfig.SignalRBaseUri)
        {
            results.Add(nameof(desktopConfig.SignalRBaseUri), ConfigProblem.IsDifferent);
        }
        if (!results.ContainsKey(nameof(serviceConfig.TargetSystem))
            && serviceConfig.TargetSystem != desktopConfig.TargetSystem)
        {
            results.Add(nameof(desktopConfig.TargetSystem), ConfigProblem.IsDifferent);
        }
        if (!results.ContainsKey(nameof(serviceConfig.TrafficLogEnabled))
            && serviceConfig.TrafficLogEnabled != desktopConfig.TrafficLogEnabled)
        {
            results.Add(nameof(desktopConfig.TrafficLogEnabled), ConfigProblem.IsDifferent);
        }
        if (!results.ContainsKey(nameof(serviceConfig.UseAncSignalRClient))
            && serviceConfig.UseAncSignalRClient != desktopConfig.UseAncSignalRClient)
        {
            results.Add(nameof(desktopConfig.UseAncSignalRClient), ConfigProblem.IsDifferent);
        }
        if (!results.ContainsKey(nameof(serviceConfig.WebHookOnlyMode))
            && serviceConfig.WebHookOnlyMode != desktopConfig.WebHookOnlyMode)
        {
            results.Add(nameof(desktopConfig.WebHookOnlyMode), ConfigProblem.IsDifferent);
        }


        return results;
    }

    /// <summary>
    /// Overwrites serviceConfig in place with the effective values. The change is visible to every
    /// holder of that instance, and its name and load state are left as they were.
    /// </summary>
    public static void ApplyServiceConfiguration(EffectiveConfig sourceConfig, ActualConfig serviceConfig)
    {
        if (sourceConfig == null)
        {
            throw new ArgumentNullException(nameof(sourceConfig));
        }

        if (serviceConfig == null)
        {
            throw new ArgumentNullException(nameof(serviceConfig));
        }

        serviceConfig.AutoRefreshEnabled = sourceConfig.AutoRefreshEnabled;
        serviceConfig.AutoRefreshInterval = sourceConfig.AutoRefreshInterval;
        serviceConfig.ConnectionString = sourceConfig.ConnectionString;
        serviceConfig.OpErrorPolicy = sourceConfig.OpErrorPolicy;
        serviceConfig.QuickListStatuses = sourceConfig.QuickListStatuses;
        serviceConfig.DalrevoCompanyKey = sourceConfig.DalrevoCompanyKey;
        serviceConfig.ServiceBaseUri = sourceConfig.ServiceBaseUri;
        serviceConfig.ShopId = sourceConfig.ShopId;
        serviceConfig.SignalRBaseUri = sourceConfig.SignalRBaseUri;
        serviceConfig.TargetSystem = sourceConfig.TargetSystem;
        serviceConfig.TrafficLogEnabled = sourceConfig.TrafficLogEnabled;
        serviceConfig.UseAncSignalRClient = sourceConfig.UseAncSignalRClient;
        serviceConfig.WebHookOnlyMode = sourceConfig.WebHookOnlyMode;
    }

    /// <summary>
    /// Created once when the type is first used and shared by every load and save.
    /// </summary>
    private static readonly JsonSerializer _jsonSerializer = CreateJsonSerializer();

    private static JsonSerializer CreateJsonSerializer()
    {
        // Output is indented. The enum converter writes names using the declared casing, and its
        // true argument still accepts numeric enum values when reading.
        var settings = new JsonSerializerSettings
        {
            Formatting = Formatting.Indented,
            Converters =
            {
                new Newtonsoft.Json.Converters.StringEnumConverter(new DefaultNamingStrategy(), true)
            }
        };

        return JsonSerializer.CreateDefault(settings);
    }

    /// <summary>
    /// A missing file returns defaultValue without calling onError. A JsonException is reported
    /// through onError and also yields defaultValue, and so does a file whose content deserializes
    /// to null. I/O errors are not caught and reach the caller.
    /// </summary>
    private static T? DeserializeJsonFromFile<T>(string fileName, T defaultValue, Action<string, System.Exception> onError)
        where T : class
    {
        if (!File.Exists(fileName))
        {
            return defaultValue;
        }

        // FileShare.Read lets other readers open the file at the same time but blocks writers
        // while it is open.
        using (var fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read, 4096, false))
        using (var streamReader = new StreamReader(fileStream, Encoding.UTF8))
        using (JsonReader reader = new JsonTextReader(streamReader))
        {
            try
            {
                var result = _jsonSerializer.Deserialize<T>(reader);

                return result ?? defaultValue;
            }
            catch (JsonException ex)
            {
                onError("Deserialization error.", ex);

                return defaultValue;
            }
        }
    }

    private static void SerializeToJson<T>(T obj, string fileName)
    {
        // FileMode.Create replaces any existing file, and FileShare.None keeps others out until
        // the write finishes. Encoding.UTF8 makes StreamWriter emit a byte-order mark, which the
        // UTF-8 reader above accepts.
        using (var fileStream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None, 4096, false))
        using (var streamWriter = new StreamWriter(fileStream, Encoding.UTF8))
        using (var writer = new JsonTextWriter(streamWriter))
        {
            _jsonSerializer.Serialize(writer, obj);
        }
    }

    /// <summary>
    /// Reads the legacy app config with registry access off. It returns null when LastLoadInfo is
    /// absent or reports no app config file, so callers can tell that no legacy file exists from an
    /// empty configuration.
    /// </summary>
    public static ServiceActualConfig? LoadServiceActualConfigFromLegacyAppConfig(string exePath)
    {
        var config = ActualConfig.LoadFromExe(exePath, allowRegistry: false);

        if (config.LastLoadInfo?.AppConfigFileExists == true)
        {
            return ServiceActualConfig.FromActualConfig("Legacy XML Configuration", config);
        }

        return null;
    }

    /// <summary>
    /// Passing null as the default means a missing file and a JSON error both end in an empty list.
    /// onError is called only for the JSON error.
    /// </summary>
    public static async Task<IReadOnlyList<ServiceActualConfig>> LoadServiceActualConfigsAsync(string jsonFileName,
        Action<string, System.Exception> onError)
    {
        var serviceConfigTask = Task.Run(() =>
        {
            return DeserializeJsonFromFile<ServiceConfigFile>(jsonFileName, defaultValue: null, onError);
        });

        var serviceConfig = await serviceConfigTask
            .ConfigureAwait(continueOnCapturedContext: false);

        // Configurations cannot be null here, because the ServiceConfigFile constructor
        // substitutes an empty array.
        return serviceConfig != null ? serviceConfig.Configurations : Array.Empty<ServiceActualConfig>();
    }

    /// <summary>
    /// Wraps the entries in a new ServiceConfigFile whose root ExtensionData is unset. Only the
    /// Configurations array, with each entry's own extension data, is written.
    /// </summary>
    public static async Task SaveServiceActualConfigsAsync(string fileName,
                                                           IReadOnlyList<ServiceActualConfig> configItems)
    {
        var serviceConfigFile = new ServiceConfigFile(configItems);

        // I/O exceptions from the background write surface when the returned task is awaited.
        await Task.Run(() =>
        {
            SerializeToJson(serviceConfigFile, fileName);
        })
        .ConfigureAwait(continueOnCapturedContext: false);
    }
}
