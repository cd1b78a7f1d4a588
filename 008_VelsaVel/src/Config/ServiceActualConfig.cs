/*
 * Holds one named configuration entry as it is stored in the service JSON file, and converts it to
 * and from ActualConfig. Newtonsoft binds the properties. The name must be present in the JSON.
 * Every other setting is nullable, and null settings are left out when writing. Validate gathers
 * readable problems instead of throwing, so a caller can show them all at once. ToActualConfig and
 * FromActualConfig copy the settings across by hand. Unknown JSON properties are kept in
 * ExtensionData, so they survive a load-and-save round trip.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using VelsaVel.Config;
using System;
using System.Collections.Generic;

namespace VelsaVel.Config;

public class ServiceActualConfig
{
    // This must remain non-null and non-empty
    [JsonProperty(Required = Required.Always)]
    public string ConfigurationName { get; set; }

    /// <summary>
    /// NullValueHandling.Ignore drops a null setting from the written JSON. A JSON null on read
    /// leaves the property unset.
    /// </summary>
    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public bool? AutoRefreshEnabled { get; set; }
    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public int? AutoRefreshInterval { get; set; }
    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public string? ConnectionString { get; set; }
    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public OpErrPolicy? OpErrorPolicy { get; set; }
    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public string? QuickListStatuses { get; set; }
    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public string? DalrevoCompanyKey { get; set; }
    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public Uri? ServiceBaseUri { get; set; }
    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public string? ShopId { get; set; }
    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public Uri? SignalRBaseUri { get; set; }
    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public TargetSystem? TargetSystem { get; set; }
    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public bool? TrafficLogEnabled { get; set; }
    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public bool? UseAncSignalRClient { get; set; }
    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public bool? WebHookOnlyMode { get; set; }
    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public bool? EnableApiMetrics { get; set; }

    /// <summary>
    /// Returns one message per failed check and an empty list when the entry passes. The caller
    /// decides what to do with the messages, because nothing here throws.
    /// </summary>
    public IReadOnlyList<string> Validate()
    {
        var invalidReasons = new List<string>();

        // Required.Always already rejects a missing or null name during deserialization. This
        // check also covers entries built in code and names that are empty or whitespace.
        if (string.IsNullOrWhiteSpace(ConfigurationName))
        {
            invalidReasons.Add("Configuration Name is required.");
        }

        if (string.IsNullOrWhiteSpace(ConnectionString))
        {
            invalidReasons.Add("ConnectionString is required.");
        }

        if (string.IsNullOrWhiteSpace(QuickListStatuses))
        {
            invalidReasons.Add("QuickListStatuses is required.");
        }

        if (string.IsNullOrWhiteSpace(DalrevoCompanyKey))
        {
            invalidReasons.Add("DalrevoCompanyKey is required.");
        }

        // Catches both an absent value and a number cast into the enum that matches no named
        // member, for example (TargetSystem)99.
        if (this.TargetSystem == null || !Enum.IsDefined(typeof(TargetSystem), this.TargetSystem))
        {
            invalidReasons.Add("TargetSystem is invalid.");
        }

        // This check runs on its own and not as an else branch. A non-null value that fails
        // IsProductionTargetSystem adds this second message, so an undefined number can produce
        // both messages.
        if (this.TargetSystem != null)
        {
            if (!this.TargetSystem.Value.IsProductionTargetSystem())
            {
                invalidReasons.Add("Current TargetSystem selection is not a valid selection.");
            }
        }

        return invalidReasons;
    }

    /// <summary>
    /// Validate only reports a blank name, but conversion throws on one, because ActualConfig is
    /// built around the name.
    /// </summary>
    public ActualConfig ToActualConfig()
    {
        if (string.IsNullOrWhiteSpace(ConfigurationName))
        {
            throw new InvalidOperationException($"{nameof(ConfigurationName)} is not set.");
        }

        // useRegistry: false keeps the resulting ActualConfig tied to this entry's values instead
        // of registry-backed ones.
        return new ActualConfig(useRegistry: false, ConfigurationName)
        {
            AutoRefreshEnabled = AutoRefreshEnabled,
            AutoRefreshInterval = AutoRefreshInterval,
            ConnectionString = ConnectionString,
            OpErrorPolicy = OpErrorPolicy,
            QuickListStatuses = QuickListStatuses,
            DalrevoCompanyKey = DalrevoCompanyKey,
            ServiceBaseUri = ServiceBaseUri,
            ShopId = ShopId,
            SignalRBaseUri = SignalRBaseUri,
            TargetSystem = TargetSystem,
            TrafficLogEnabled = TrafficLogEnabled,
            UseAncSignalRClient = UseAncSignalRClient,
            EnableApiMetrics = EnableApiMetrics,
            WebHookOnlyMode = WebHookOnlyMode,
        };
    }

    /// <summary>
    /// The name comes from the caller and is not checked here. A blank name is caught later by
    /// Validate or by ToActualConfig.
    /// </summary>
    public static ServiceActualConfig FromActualConfig(string configurationName, ActualConfig actualConfig)
    {
        if (actualConfig == null)
        {
            throw new ArgumentNullException(nameof(actualConfig));
        }

        var result = new ServiceActualConfig
        {
            ConfigurationName = configurationName,
            AutoRefreshEnabled = actualConfig.AutoRefreshEnabled,
            AutoRefreshInterval = actualConfig.AutoRefreshInterval,
            ConnectionString = actualConfig.ConnectionString,
            OpErrorPolicy = actualConfig.OpErrorPolicy,
            QuickListStatuses = actualConfig.QuickListStatuses,
            DalrevoCompanyKey = actualConfig.DalrevoCompanyKey,
            ServiceBaseUri = actualConfig.ServiceBaseUri,
            ShopId = actualConfig.ShopId,
            SignalRBaseUri = actualConfig.SignalRBaseUri,
            TargetSystem = actualConfig.TargetSystem,
            TrafficLogEnabled = actualConfig.TrafficLogEnabled,
            UseAncSignalRClient = actualConfig.UseAncSignalRClient,
            WebHookOnlyMode = actualConfig.WebHookOnlyMode,
        };

        return result;
    }

    // preserve unknown properties when parsing and serializing
    [JsonExtensionData]
    public IDictionary<string, JToken?> ExtensionData { get; set; }
}
