/*
 * Starts the WPF application and routes unhandled exceptions to saved reports and user messages.
 * The static constructor records the version and hooks the app-domain exception handler. OnStartup
 * then parses the command line, gets the error logger, and loads the configuration, falling back
 * to a minimal one if loading fails. When the SQL export flag is given, it exports and exits
 * instead. Otherwise it applies the configured theme, registers services, and hooks the dispatcher
 * handler. Both exception handlers resolve their services through ServiceLocator, so they rely on
 * ViewModelLocator.RegisterAll having run.
 */
using ControlzEx.Theming;

using CommonServiceLocator;

using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;

using VelsaVel.Config;

using VelsaVel.Data;
using VelsaVel.Services.ErrorLogging;
using VelsaVel.Views;
using Meldanor.Utility;

namespace VelsaVel;

public partial class VelsaVelApplication : Application
{
    #region Constructors

    static VelsaVelApplication()
    {
        CurrentVersion = Assembly.GetExecutingAssembly().GetName().Version!;

        // Hooked in the static constructor, so it is in place before any instance code runs.
        AppDomain.CurrentDomain.UnhandledException += new System.UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
    }

    public VelsaVelApplication()
    {
    }

    #endregion


    public static Version CurrentVersion { get; }

    /// <summary>
    /// Holds null until OnStartup assigns it, so nothing should read it earlier.
    /// </summary>
    public static VelsaVelCommandLineArgs CommandLineArgs { get; private set; } = null!;


    /// <summary>
    /// Reads the command line, loads the configuration and theme, and registers the services before starting up.
    /// </summary>
    protected override void OnStartup(StartupEventArgs e)
    {
        if (e is null) throw new System.ArgumentNullException(nameof(e));

        // An unusable --export-sql directory makes this constructor print the error and exit the
        // process with code 1.
        CommandLineArgs = new VelsaVelCommandLineArgs(e.Args);

        IErrorLoggerService errorLogger;
        try
        {
            errorLogger = DefaultErrorLoggerService.GetInstance();
            // The logger is needed by the catch block below, so a null instance is turned into an
            // exception here.
            if (errorLogger is null) throw new System.InvalidOperationException($"{nameof(DefaultErrorLoggerService)} did not initialize.");
        }
        catch
        {
            throw;
        }

        EffectiveConfig effectiveConfig;
        try
        {
            effectiveConfig = new EffectiveConfig(ActualConfig.LoadFromExe(ActualConfig.EntryAssemblyFileName, true));

            DirectoryInfo? exportSqlTo = CommandLineArgs.ExportSqlTo;
            // With the export flag set, startup ends here with exit code 0, and no theme or
            // services are set up.
            if (exportSqlTo is not null)
            {
                System.Console.WriteLine("Now exporting internal SQL files to \"{0}\"...", exportSqlTo.FullName);
                SqlFiles.ExportInternalSqlFilesTo(exportSqlTo);

                //request exit code 0
                Environment.Exit(0);
            }
            else
            {
                SqlOverrides.Reload();
            }
        }
        catch (System.Exception ex)
        {
            // The fallback config lets startup carry on after a load failure, and it has already
            // been recorded.
            errorLogger.SaveException(true, "Failed to load DALREVO Connector configuration.", ex, "OnStartup_LoadEffectiveConfig");
            effectiveConfig = new EffectiveConfig(new ActualConfig(false, "Fallback"));
        }

        if (effectiveConfig.ThemeBase.IsSet() || effectiveConfig.ThemeAccent.IsSet())
        {
            // NormalizeName turns null, blank or unknown names into the light base, so setting
            // only an accent still yields a valid base. For example, "Black" becomes the dark base
            // and "" becomes light.
            string themeName = SettingsBaseColor.NormalizeName(effectiveConfig.ThemeBase!);

            try
            {
                // The base colour is applied before the scheme, so if the base change throws, the
                // accent is not applied either.
                ThemeManager.Current.ChangeThemeBaseColor(Application.Current, themeName);
                ThemeManager.Current.ChangeThemeColorScheme(Application.Current, effectiveConfig.ThemeAccent);
            }
            catch //don't actually care about catching here. If the name can't be loaded quite right, simply leave the ThemeManager defaults (which may have a random name).
            {
            }
        }

        // This sets ServiceLocator.Current, which both exception handlers below depend on.
        ViewModelLocator.RegisterAll(effectiveConfig);

        DispatcherUnhandledException += new DispatcherUnhandledExceptionEventHandler(App_DispatcherUnhandledException);

        // Called last, so configuration, theme and services are ready before the base Startup
        // handling runs.
        base.OnStartup(e);
    }

    #region Private static methods

    private static void CurrentDomain_UnhandledException(object sender, System.UnhandledExceptionEventArgs e)
    {
        SavedExceptionDetails? details = ServiceLocator.Current.GetInstance<IErrorLoggerService>().SaveException(true,
            Views.Resources.App_UnhandledException,
            (System.Exception)e.ExceptionObject,
            "VelsaVel_CurrentDomain_UnhandledException");

        _ = MessageBox.Show("An unhandled exception was caught. Details have been saved to \"" + details.ReportFile.FullName + "\".",
                        "DALREVO Connector",
                        MessageBoxButton.OK,
                        MessageBoxImage.Hand);
    }

    private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
    {
        IErrorLoggerService errorLogger = ServiceLocator.Current.GetInstance<IErrorLoggerService>();
        SavedExceptionDetails details = errorLogger.SaveException(
            true,
            Views.Resources.App_UnhandledException,
            e.Exception,
            $"{nameof(App_DispatcherUnhandledException)}");

        //Default behavior is terminating the app - but we plan on just telling the user otherwise...
        e.Handled = true;

        // The async lambda runs as a plain Action, so Invoke returns at its first await rather
        // than when the message is closed. ConfigureAwait(true) keeps the continuation on the UI
        // thread. IErrorDisplayService resolves to the MainViewModel singleton.
        Current.Dispatcher.Invoke(new Action(async () =>
                    await ServiceLocator.Current.GetInstance<IErrorDisplayService>()
                                                 .ShowErrorMessageAsync(details)        //(intentionally NOT ConfigureAwait(false)
                                                                      .ConfigureAwait(true)));
    }

    #endregion

    public static void OpenUri(System.Uri? uri)
    {
        // A null Uri becomes a null string, which the other overload ignores.
        OpenUri(uri?.AbsoluteUri);
    }

    public static void OpenUri(string? location)
    {
        if (string.IsNullOrWhiteSpace(location)) return;

        ProcessStartInfo procStartInfo = new(location);
        // Shell execution lets the OS open the URL or file with its default handler instead of
        // treating it as an executable.
        procStartInfo.UseShellExecute = true;

        // Only the returned Process handle is disposed; the started program keeps running.
        using (Process.Start(procStartInfo))
        {
        }
    }

    public static void RestartAsAdmin(string? args)
    {
        ProcessStartInfo processStartInfo = UacHelper.CreateElevatedProcessStartInfo(typeof(VelsaVelApplication).Assembly.Location);
        processStartInfo.Arguments = args;

        using (Process.Start(processStartInfo))
        {
        }
        // The current instance shuts down only after the elevated copy has been started with the
        // same arguments.
        Application.Current.Shutdown();
    }
}
