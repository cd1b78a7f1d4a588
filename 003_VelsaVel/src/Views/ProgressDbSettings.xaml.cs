/*
 * Code-behind whose browse button opens a file dialog for a Progress .db control-area file and
 * writes the chosen path to the view model's Database.
 */
using System.Windows;
using System.Windows.Controls;

using Sfcd.Utility;

namespace VelsaVel.Views
{
	public partial class ProgressDbSettings : UserControl
	{
		public ProgressDbSettings()
		{
			InitializeComponent();
		}

		private void dbfBrowseButton_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			var vm = (ProgressDbSettingsViewModel)this.DataContext;

			string filename = "";
			// The current value seeds the dialog only if it contains ':', as a path like
			// C:\data\shop.db does.
			if(vm.Database.IsSet()
			&& vm.Database.IndexOf(':') > -1
			) {
				filename = vm.Database;
			}

			var dlg = new Microsoft.Win32.OpenFileDialog()
			{
				CheckFileExists = true,
				CheckPathExists = true,
				AddExtension    = true,

				DefaultExt      = ".db",
				FileName        = filename,

				Filter          = "Progress database control-area file (*.db)|*.db|All files (*.*)|*.*",

				Title           = "Browse for Progress database control-area file",
				ValidateNames   = true,
			};

			var result = dlg.ShowDialog(Window.GetWindow(this));
			// Cancelling the dialog leaves Database unchanged.
			if(result == true)
			{
				vm.Database = dlg.FileName;
			}
		}
	}
}
