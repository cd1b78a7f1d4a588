/*
 * Starts the WPF service-configuration app: it hooks unhandled-exception handlers, touches all
 * resource keys and registers the view models for one Windows service. The service name comes from
 * the first command-line argument, then from the "serviceName" app setting, then from the
 * ServiceValues.ServiceName default. An invalid name on the command line shows a message box and
 * ends the process with exit code 1.
 */
using System;
using System.Configuration;
using System.Linq;
using System.ServiceProcess;
using System.Windows;
using System.Windows.Threading;

using Meldanor.Utility;

namespace VelsaVel.ServiceControl;

public partial class ServiceConfigurationApplication
{
    static ServiceConfigurationApplication()
    {
        // The static constructor adds the domain-wide handler once, however many instances are
        // created.
        AppDomain.CurrentDomain.UnhandledException += ExceptionSaver.CurrentDomain_UnhandledException;
    }

    public ServiceConfigurationApplication()
    {
        DispatcherUnhandledException += ExceptionSaver.Dispatcher_UnhandledException;
    }

    protected override void OnStartup(StartupEventArgs e)
    {
        if (e == null)
        {
            throw new ArgumentNullException(nameof(e));
        }

        base.OnStartup(e);

        // Make sure that al the resources are included by just accessing
        // the key value
        _ = Resources.Keys.OfType<string>()
                     .Concat(Resources.MergedDictionaries.SelectMany(dict => dict.Keys.OfType<string>()))
                     .ToList() ;

        // Registration has to finish here, before any view model is resolved through
        // ViewModelLocator.Main.
        ViewModelLocator.RegisterAll(GetServiceName(e));
    }

    private static string GetServiceName(StartupEventArgs e)
    {
        //
        // Try to get service name from command-line
        //

        var svcName = TryGetServiceNameFromCommandLineOrExit(e.Args);
        // Null means no usable argument was given; an invalid argument never returns because the
        // process has already exited.
        if (svcName != null)
        {
            return svcName;
        }

        //
        // Try to get service name from known configuration file.
        //


        var svcNameFromFile = ConfigurationManager.AppSettings.Get("serviceName");
        // If the setting is missing or not set, the built-in default is used.
        if (svcNameFromFile.IsSet())
        {
            return svcNameFromFile;
        }

        //
        // If still nothing found, use the default
        //

        return ServiceValues.ServiceName;
    }

    private static string TryGetServiceNameFromCommandLineOrExit(System.Collections.Generic.IReadOnlyList<string> args)
    {
        // Only the first argument is read; an empty first argument falls through to the
        // configuration file.
        if (args.Count >= 1)
        {
            var clSvcName = args[0];
            if (clSvcName.IsSet())
            {

                //
                // VALIDATE SERVICE NAME FORMAT.
                //
                if (ValidateServiceName(clSvcName))
                {
                    return clSvcName;
                }

                Environment.Exit(1);
                // Environment.Exit does not return, and the throw gives this path an ending
                // without a return value.
                throw new InvalidOperationException("This branch will never be taken.");
            }

            return null;
        }

        return null;
    }

    private static bool ValidateServiceName(string svcName)
    {
        try
        {
            // Reading Status makes the controller look the service up, so a bad name fails here
            // and not later.
            using (var controller = new ServiceController(svcName))
            {
                _ = controller.Status;
                return true;
            }
        }
        catch (ArgumentException ex)
        {
            _ = MessageBox.Show(
                "Invalid service-name: \"{0}\"\r\n\r\n{1}: {2}".FmtInv(svcName, ex.GetType().Name, ex.Message),
                "VelsaVel Service Configuration",
                MessageBoxButton.OK,
                MessageBoxImage.Hand
                );

            return false;
        }
    }
}
