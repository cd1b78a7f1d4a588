/*
 * Creates both sessions once in the constructor from the same data service and configuration,
 * naming each after its property, so every read returns the same session.
 */
using VelsaVel.Config;
using VelsaVel.Data;

namespace VelsaVel.Services;

/// <summary>
/// Both sessions start on the configured data source.
/// </summary>
public sealed class DefaultDataSessionAccessor : IDataSessionAccessor
{
    public DefaultDataSessionAccessor(IDataService dataService, EffectiveConfig config)
    {
        if (dataService is null) throw new ArgumentNullException(nameof(dataService));

        Main = dataService.CreateDataSession(nameof(Main), config);
        SettingsFlyout = dataService.CreateDataSession(nameof(SettingsFlyout), config);
    }

    public DataSession Main { get; }

    public DataSession SettingsFlyout { get; }
}
