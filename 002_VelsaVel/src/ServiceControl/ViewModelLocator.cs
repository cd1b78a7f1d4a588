/*
 * Builds the dependency-injection container for the service-control app from the shared
 * registrations plus app-specific singletons tied to one service name. The container is installed
 * both as Ioc.Default and as the CommonServiceLocator provider. Main resolves MainViewModel
 * through the locator, so RegisterAll must run first.
 */
using System;
using System.Collections.Generic;

using CommonServiceLocator;
using CommunityToolkit.Mvvm.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;

using VelsaVel.Data;
using VelsaVel.Services.ErrorLogging;
using VelsaVel.Services.InstallationLocator;
using VelsaVel.ServiceControl.WindowsServices;
using VelsaVel.Services.WindowsEventLog;
using VelsaVel.ServiceControl.Views;

namespace VelsaVel.ServiceControl;

public class ViewModelLocator
{
    /// <summary>
    /// Keeps every provider built by RegisterAll referenced, one per call.
    /// </summary>
    private static readonly List<IServiceProvider> _builtSPs = new List<IServiceProvider>();

    public static void RegisterAll(string serviceName)
    {
        if (serviceName == null)
        {
            throw new ArgumentNullException(nameof(serviceName));
        }

        var services = new ServiceCollection();

        VelsaVel.ViewModelLocator.RegisterCommon(services);

        _ = services.AddSingleton<IDataSourceFactory, DataSourceFactory>()
                    .AddSingleton<IDataService, DefaultDataService>()
                    .AddSingleton<IErrorDisplayService>(sp => sp.GetRequiredService<MainViewModel>())
                    .AddSingleton<IExistingInstallationLocatorService, ExistingInstallationLocatorService>()
                    .AddSingleton<IConfigurationImporterService, ConfigurationImporterService>()
                    .AddSingleton<IEventLogService, EventLogService>()
                    .AddSingleton<IWindowsServiceControl>(_ => new WindowsServiceControl(serviceName))
                    .AddSingleton<MainViewModel>()
            ;

        var ioc = Ioc.Default;
        // Passing true validates scopes, so resolving a scoped service from the root provider
        // throws.
        var sp = services.BuildServiceProvider(true);
        _builtSPs.Add(sp);
        // Ioc.Default accepts a single configuration, so RegisterAll is meant to run once per
        // process.
        ioc.ConfigureServices(sp);
        ServiceLocator.SetLocatorProvider(new QadIocAdapter(sp).GetSelf);
    }

    public MainViewModel Main
    {
        get => ServiceLocator.Current.GetInstance<MainViewModel>();
    }

    public static void Cleanup()
    {
    }
}
