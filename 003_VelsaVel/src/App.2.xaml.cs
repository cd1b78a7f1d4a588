/*
 * Sets up the WPF application at startup and offers app-wide helpers for error reports, opening
 * links and restarting elevated. The static constructor records the assembly version, hooks the
 * AppDomain unhandled-exception event and initializes the dispatcher helper before any instance
 * exists. OnStartup then parses arguments, loads configuration, applies the theme, registers view
 * models, hooks dispatcher exceptions and initializes the data service, in that order, because the
 * theme and data-service steps read Configuration. Both exception handlers write a report through
 * SaveException.
 */
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Threading;
using MahApps.Metro;
using Microsoft.Practices.ServiceLocation;
using VelsaVel.Config;
using VelsaVel.Data;
using VelsaVel.Model;
using VelsaVel.Services;
using Sfcd.Utility;
using Sfcd.Utility.Processes;
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;
using static VelsaVel.Resources;

namespace VelsaVel
{
    public partial class App : Application
    {
        /// <summary>
        /// Set in OnStartup and null before then, so anything reading it must run after
        /// configuration is loaded.
        /// </summary>
        public static EffectiveConfig Configuration { get; private set; }
        public static Version CurrentVersion { get; }

        [SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
        static App()
        {
            CurrentVersion = Assembly.GetExecutingAssembly().GetName().Version;

            // Hooked in the static constructor so that failures before OnStartup still get a
            // report written; this handler only saves and does not recover.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            DispatcherHelper.Initialize();
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            if (e == null) throw new ArgumentNullException(nameof(e));

            base.OnStartup(e);

            #region Set Command Line Arguments

            CommandLineArgs = new VelsaVelCommandLineArgs(e.Args);

            #endregion Set Command Line Arguments

            #region Load Configuration

            // Must come before the theme and data-service steps below, which read values from
            // Configuration.
            Configuration = new EffectiveConfig(ActualConfig.Load());

            #endregion Load Configuration

            #region Set Theme

            string baseColorName = Configuration.ThemeBase;
            string colorName = Configuration.ThemeAccent;
            ThemeManager.ChangeAppStyle(Application.Current,
                                                ThemeManager.GetAccent(colorName),
                                                ThemeManager.GetAppTheme(baseColorName));

            #endregion Set Theme

            ViewModelLocator.RegisterAll();

            DispatcherUnhandledException += App_DispatcherUnhandledException;

            InitializeDataServiceFromConfiguration();
        }

        /// <summary>
        /// Takes the target system, connection string and shop id from Configuration, so calling it
        /// before OnStartup loads the configuration would dereference null.
        /// </summary>
        public static void InitializeDataServiceFromConfiguration()
        {
            var dataService = SimpleIoc.Default.GetInstance<IDataService>();
            dataService.Initialize(systemType: Configuration.TargetSystem,
                                   connectionString: Configuration.ConnectionString,
                                   shopId: new DalrevoIdentifier(Configuration.ShopId));
        }

        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Exception exception = (Exception)e.ExceptionObject;
            SaveException(nameof(CurrentDomain_UnhandledException), exception);
        }

        private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            string savedExceptionPath = SaveException(nameof(App_DispatcherUnhandledException), e.Exception);

            // The asynchronous handling is started but not awaited; it receives the saved report
            // path so it can refer to the file.
            ServiceLocator.Current.GetInstance<IExceptionHandlerService>()
                .HandleExceptionAsync(App_UnhandledException, e.Exception, savedExceptionPath);

            // Marking the exception handled keeps the application running instead of letting WPF
            // terminate it.
            e.Handled = true;
        }

        public static string SaveException(string location, Exception exception)
        {
            if (exception == null) throw new ArgumentNullException(nameof(exception));

            string exceptionDetails = Path.Combine(Path.GetTempPath(), "VelsaVel");
            // CreateDirectory does nothing if the folder already exists, so repeated reports share
            // one folder under the temp path.
            Directory.CreateDirectory(exceptionDetails);

            string filename = exception.GenerateFileName(logPart: false);
            filename = Path.Combine(exceptionDetails, filename);
            filename = filename.GetUnusedFileName();

            using (var file = new StreamWriter(filename))
            {
                file.WriteLine("Location: " + location);
                file.WriteLine();
                exception.WriteTo(file);
            }

            return filename;
        }

        /// <summary>
        /// A null Uri yields a null string, which the overload below ignores.
        /// </summary>
        public static void OpenUri(Uri uri) => OpenUri(uri?.AbsoluteUri);

        public static void OpenUri(string location)
        {
            if (string.IsNullOrWhiteSpace(location)) return;

            // Process.Start can return null; the using block just disposes the returned handle,
            // and the started program keeps running.
            using(Process.Start(location))
            { }
        }

        public static void RestartAsAdmin(string args)
        {
            ProcessStartInfo processStartInfo = UacHelper.CreateElevatedProcessStartInfo(typeof(App).Assembly.Location);
            processStartInfo.Arguments = args;

            // The elevated copy is launched first, then this instance shuts down.
            Process.Start(processStartInfo)?.Dispose();
            Application.Current.Shutdown();
        }

        public static VelsaVelCommandLineArgs CommandLineArgs { get; private set; }
    }
}
