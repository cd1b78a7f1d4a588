/*
 * Code-behind for a user control that runs its view model's LoadedCommand once loaded; a
 * DataContext of any other type makes the cast throw.
 */
using System.Windows;
using System.Windows.Controls;

namespace VelsaVel.ServiceControl.Views;

public partial class ConfigurationArea : UserControl
{
    public ConfigurationArea()
    {
        InitializeComponent();
    }

    private void ConfigurationArea_Loaded(object sender, RoutedEventArgs e)
    {
        ((ConfigurationAreaViewModel)DataContext).LoadedCommand.Execute(null);
    }
}
