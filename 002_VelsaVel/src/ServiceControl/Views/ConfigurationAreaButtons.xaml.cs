/*
 * Handles the buttons that pick and load a JSON configuration file. Browse opens a file dialog
 * near the current file, while Load uses the path typed in the text box. Each handler passes an
 * existing file to LoadFileAsync on the view model taken from DataContext.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security;
using System.Windows;
using System.Windows.Controls;

using Microsoft.Win32;

using Meldanor.Utility;

namespace VelsaVel.ServiceControl.Views;

public partial class ConfigurationAreaButtons : UserControl
{
    public ConfigurationAreaButtons()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Uses the folder of the current configuration file, falling back to the entry assembly's
    /// folder when no name is set or the path is rejected.
    /// </summary>
    private string GetInitialDirectoryPathAsString(ConfigurationAreaViewModel vm)
    {
        try
        {
            if (vm.ConfigurationFileName.IsSet())
            {
                // For a root path GetDirectoryName returns null, and that null is returned as is.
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
        var vm = (ConfigurationAreaViewModel)this.DataContext;

        var dialog = new OpenFileDialog
        {
            CheckFileExists = true,
            CheckPathExists = true,
            AddExtension = true,
            DefaultExt = ".json",
            FileName = vm.ConfigurationFileName,
            InitialDirectory = GetInitialDirectoryPathAsString(vm),
            Filter = "JSON files (*.json)|*.json|All files (*.*)|*.*",
            Title = "Browse for VelsaVel Service JSON Configuration File",
            ValidateNames = true
        };

        var dlgResult = dialog.ShowDialog(Window.GetWindow(this));
        // ShowDialog returns a nullable bool, and only true counts; the chosen path must also pass
        // TryGetExtantFile, or nothing is loaded.
        if (dlgResult == true && FileInfo2.TryGetExtantFile(dialog.FileName, out var configFile, out _))
        {
            await vm.LoadFileAsync(configFile).ContinueOnCapturedContext();
        }
    }

    private async void OnLoadButtonClicked(object sender, RoutedEventArgs e)
    {
        var vm = (ConfigurationAreaViewModel)this.DataContext;
        // If the typed path does not name an existing file, nothing is loaded and no message is
        // shown.
        if (FileInfo2.TryGetExtantFile(configurationFileNameTextBox.Text, out var file, out _))
        {
            await vm.LoadFileAsync(file).ContinueOnCapturedContext();
        }
    }
}
