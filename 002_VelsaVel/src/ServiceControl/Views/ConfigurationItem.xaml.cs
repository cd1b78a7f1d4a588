/*
 * Code-behind that runs the view model's LoadedCommand when this configuration item control is
 * loaded.
 */
using System.Windows;
using System.Windows.Controls;

namespace VelsaVel.ServiceControl.Views;

public partial class ConfigurationItem : UserControl
{
	public ConfigurationItem()
	{
		InitializeComponent();
	}

	private void ConfigurationItem_Loaded(object sender, RoutedEventArgs e)
	{
		((ConfigurationItemViewModel)DataContext).LoadedCommand.Execute(null);
	}
}
