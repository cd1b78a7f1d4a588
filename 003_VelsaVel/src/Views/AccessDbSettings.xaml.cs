/*
 * Code-behind for a settings control that lets the user pick an Access database file through an
 * open-file dialog. The view model supplies any existing path so the dialog can start on that
 * file, and the chosen path is handed back to the view model.
 */
using Microsoft.Win32;

using Meldanor.Utility;

using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace VelsaVel.Views
{
    public partial class AccessDbSettings : UserControl
    {
        public AccessDbSettings()
        {
            InitializeComponent();
        }

        private void mdbBrowseButton_Click(object sender, RoutedEventArgs e)
        {
            // The cast is unchecked, so the DataContext must be an AccessDbSettingsViewModel
            // whenever the button is clicked.
            var viewModel = (AccessDbSettingsViewModel)DataContext;
            var mdbFileInfo = viewModel.TryGetAccessDatabaseFilePath();
            var dialog = new OpenFileDialog
            {
                CheckFileExists = true,
                CheckPathExists = true,
                AddExtension = true,
                DefaultExt = ".accdb",
                Filter = "Microsoft Access databases (*.mdb; *.accdb)|*.mdb;*.accdb|All files (*.*)|*.*",
                Title = "Browse for Microsoft Access database file",
                ValidateNames = true
            };
            if (mdbFileInfo != null)
                dialog.FileName = mdbFileInfo.FullName;

            // Nothing is stored when the dialog is cancelled or the chosen path fails the validity
            // check.
            if (dialog.ShowDialog(Window.GetWindow(this)) == true)
            {
                string mdbFilePath = dialog.FileName;
                if (PathUtility.FilePathIsLikelyValid(mdbFilePath))
                {
                    var mfs = new FileInfo(mdbFilePath);
                    viewModel.SetAccessDatabaseFilePath(mfs);
                }
            }
        }
    }
}
