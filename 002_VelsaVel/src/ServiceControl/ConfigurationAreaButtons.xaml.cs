/*
 * Code-behind for the buttons that choose and load a JSON configuration file into the
 * ConfigurationAreaViewModel held in DataContext. Browse opens a file dialog that starts in the
 * current file's folder or, failing that, the running program's folder. Load takes the path typed
 * in the text box instead. Both check the path with FileInfo2.TryGetExtantFile and await the view
 * model's LoadFileAsync only when that check succeeds.
 */
namespace VelsaVel.ServiceControl
{
    using System;
    using System.IO;
    using System.Reflection;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using Microsoft.Win32;
    using Sfcd.Utility;

    /// <summary>
    /// Interaction logic for ConfigurationAreaButtons.xaml.
    /// </summary>
    public partial class ConfigurationAreaButtons : UserControl
    {
        // To configure continuations to provide UI thread (bool continueOnCapturedContext)
        // https://learn.microsoft.com/en-us/dotnet/api/system.threading.tasks.task.continuewith
        private const bool RESUME_ON_UI_THREAD = true;

        public ConfigurationAreaButtons()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Falls back to the entry assembly's folder when no file name is set or when its directory
        /// part cannot be parsed.
        /// </summary>
        private string GetInitialDirectoryPathAsString(ConfigurationAreaViewModel vm)
        {
            try
            {
                if (vm.ConfigurationFileName.IsSet())
                {
                    return Path.GetDirectoryName(vm.ConfigurationFileName);
                }
            }
            catch (ArgumentException)
            {
            }
            catch (PathTooLongException)
            {
            }

            return Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
        }

        private async void OnBrowseButtonClicked(object sender, RoutedEventArgs e)
        {
            ConfigurationAreaViewModel vm = (ConfigurationAreaViewModel)DataContext;
            OpenFileDialog openDialog = new OpenFileDialog()
            {
                CheckFileExists = true,
                CheckPathExists = true,
                AddExtension = true,
                DefaultExt = ".json",
                FileName = vm.ConfigurationFileName,
                InitialDirectory = GetInitialDirectoryPathAsString(vm),
                Filter = "JSON files (*.json)|*.json|All files (*.*)|*.*",
                Title = "Browse for VelsaVel Service JSON Configuration File",
                ValidateNames = true,
            };

            // Setting the containing window as owner makes the dialog modal to that window; a null
            // or false result means the user cancelled.
            bool? result = openDialog.ShowDialog(Window.GetWindow(this));
            if (result == true && FileInfo2.TryGetExtantFile(openDialog.FileName, out FileInfo file, out _))
            {
                await vm.LoadFileAsync(file).ConfigureAwait(RESUME_ON_UI_THREAD);
            }
        }

        private async void OnLoadButtonClicked(object sender, RoutedEventArgs e)
        {
            ConfigurationAreaViewModel vm = (ConfigurationAreaViewModel)DataContext;
            // Reads the text box directly, so the path typed there is the one that gets loaded.
            if (FileInfo2.TryGetExtantFile(configurationFileNameTextBox.Text, out FileInfo file, out _))
            {
                await vm.LoadFileAsync(file).ConfigureAwait(RESUME_ON_UI_THREAD);
            }
        }
    }
}
