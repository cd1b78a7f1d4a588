/*
 * Builds the application's dependency-injection container and exposes view models for XAML
 * binding. RegisterAll fills a ServiceCollection with shared services from RegisterCommon plus
 * app-specific ones. It builds the provider with scope validation and hands it to both the MVVM
 * Toolkit's Ioc.Default and CommonServiceLocator, through QadIocAdapter. The Main and
 * SettingsFlyout properties resolve through ServiceLocator.Current, so RegisterAll must run before
 * XAML binds to them. Every registration is a singleton, created on first resolve.
 */
using CommonServiceLocator;

using CommunityToolkit.Mvvm.DependencyInjection;

using MahApps.Metro.Controls.Dialogs;

using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Http;

using System.Net.Http;

using VelsaVel.Config;
using VelsaVel.Data;
using VelsaVel.Data.SqlServer;
using VelsaVel.Data.WebServices;
using VelsaVel.Services;
using VelsaVel.Services.ErrorLogging;
using VelsaVel.Services.Welnerex;
using VelsaVel.Services.Printing;
using VelsaVel.Services.Reporting;
using VelsaVel.Services.RepairOrderTracking;
using VelsaVel.Services.DalrevoWebServices;
using VelsaVel.Services.UpdateChecker;
using VelsaVel.Views;
using Dalrevo.Welnerex.Dtos;

namespace VelsaVel;

public class ViewModelLocator
{
    #region Static-state methods

    public static void RegisterCommon(ServiceCollection services)
    {
        if (services is null) throw new System.ArgumentNullException(nameof(services));

        services.AddSingleton<IDialogCoordinator, DialogCoordinator>();

        services.AddSingleton<IFileDialogService, ShellFileDialogService>();
        services.AddSingleton<ICreatedLogService, FileCreatedLogService>();

        services.AddSingleton<ITimerService, TimerService>();

        // The factory ignores its provider argument and resolves its dependencies through
        // ServiceLocator.Current. This works only because it runs lazily, after RegisterAll has
        // set the locator.
        services.AddSingleton<IVelsaVelWelnerexSvcClient>(sp => CreateIVelsaVelWelnerexSvcClient());
        RegisterHttpClients(services);

        // Shares the same process-wide logger instance that OnStartup fetches directly.
        services.AddSingleton<IErrorLoggerService>(_ => DefaultErrorLoggerService.GetInstance());

        services.AddSingleton<ISqlServerTester>(_ => DefaultSqlServerTester.Instance);
        services.AddSingleton<ISqlServerEnumerator>(_ => SqlDataSourceEnumerator2.Instance);

        services.AddSingleton<Data.SqlServer.ISqlServerUtilityService, DefaultSqlServerUtilityService>();

        services.AddSingleton<IDalrevoDviWebServiceClient, DalrevoDviServiceClient>();
    }

    public static void RegisterHttpClients(ServiceCollection services)
    {
        // Registers the IHttpClientFactory that CreateIVelsaVelWelnerexSvcClient resolves.
        services.AddHttpClient();

        services.AddVelsaVelHttpClients();
    }

    private static IVelsaVelWelnerexSvcClient CreateIVelsaVelWelnerexSvcClient()
    {
        IWelnerexWebServiceClientConfiguration welnerexCfg = ServiceLocator.Current.GetInstance<IWelnerexWebServiceClientConfiguration>();
        IReportingService reporting = ServiceLocator.Current.GetInstance<IReportingService>();
        IHttpClientFactory httpClientFactory = ServiceLocator.Current.GetInstance<IHttpClientFactory>();

        return new VelsaVelWelnerexWebServiceClient(welnerexCfg, reporting, httpClientFactory);
    }


    internal static void RegisterAll(EffectiveConfig config)
    {
        if (config is null) throw new System.ArgumentNullException(nameof(config));

        ServiceCollection services = new();

        RegisterCommon(services);

        services.AddSingleton<IDataSourceFactory, DataSourceFactory>();
        services.AddSingleton<IDataService, DefaultDataService>();
        // Forwards to the MainViewModel singleton, so error display goes through the same instance
        // that Main returns.
        services.AddSingleton<IErrorDisplayService>(sp => sp.GetRequiredService<MainViewModel>());
        services.AddSingleton<IReportingService>(_ => EventLogReportingService.Create(ServiceValues.ServiceName));
        services.AddSingleton<IPrintingService, MshtmlPrintingService>();
        services.AddSingleton<IUpdateCheckerClient, AzureBlobStorageUpdateCheckerClient>();
        services.AddSingleton<IVersionsFileReader, VersionsFileReader>();
        services.AddSingleton<IUpdateCheckerService, UpdateCheckerService>();

        services.AddSingleton<MainViewModel>();
        services.AddSingleton<IDataSessionAccessor, DefaultDataSessionAccessor>();

        services.AddSingleton<SettingsFlyoutViewModel>();

        // The config is registered both as itself and as IDalrevoWebServiceConfiguration, so both
        // resolve to one instance.
        services.AddSingleton(_ => config);

        services.AddSingleton<IDalrevoWebServiceConfiguration>(sp => sp.GetRequiredService<EffectiveConfig>());

        // Initialize the MVVM Toolkit's DI container, as a LightIoC replacement.

        CommunityToolkit.Mvvm.DependencyInjection.Ioc ioc = Ioc.Default;

        // With scope validation, resolving a scoped service from the root provider throws instead
        // of silently living forever.
        ServiceProvider sp = services.BuildServiceProvider(validateScopes: true);

        // Keeps a reference to every provider built, so a second RegisterAll would keep the
        // earlier provider alive as well.
        _builtSPs.Add(sp);

        // Ioc.Default accepts only one configuration, so a second RegisterAll call throws here.
        ioc.ConfigureServices(sp);

        CommonServiceLocator.ServiceLocator.SetLocatorProvider(
            new ServiceLocatorProvider(new QadIocAdapter(sp).GetSelf));
    }
    #endregion


    /// <summary>
    /// Each get resolves again, but the singleton registration makes it return the same view model.
    /// </summary>
    public MainViewModel Main {get { return GetServiceLogged<MainViewModel>(); } }
    public SettingsFlyoutViewModel SettingsFlyout {get { return GetServiceLogged<SettingsFlyoutViewModel>(); } }


    /// <exception cref="System.InvalidOperationException"><see cref="ServiceLocator.Current"/> is null.</exception>
    /// <exception cref="System.InvalidOperationException"><see cref="GetInstance{T}()"/> failed without throwing.</exception>
    /// <exception cref="ActivationException">Service activation failed.</exception>
    /// <seealso cref="System.IServiceProvider.GetService(System.Type)"/>
    /// <seealso cref="IServiceLocator.GetInstance{TService}()"/>
    public static T GetServiceLogged<T>()
    {
        try
        {
            // Any failure is saved through the error logger and then rethrown with its original
            // stack.
            return ServiceLocator.Current.GetInstance<T>();
        }
        catch (System.Exception ex)
        {
            DefaultErrorLoggerService.Instance.SaveException(true, $"Exception while data-binding a {typeof(T).FullName} instance.", ex);
            throw;
        }
    }

    public static void Cleanup()
    {
        //Do nothing
    }

    private static readonly System.Collections.Generic.List<System.IServiceProvider> _builtSPs = [];
}
