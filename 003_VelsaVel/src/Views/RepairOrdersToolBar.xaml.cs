using System.Windows.Controls;

namespace VelsaVel.Views
{
    public partial class RepairOrdersToolBar : UserControl
    {
        /// <summary>
        /// Loads the XAML; the status list's selection runs the view model's command.
        /// </summary>
        public RepairOrdersToolBar()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A picked status loads its repair orders through the view model's command.
        /// </summary>
        private void StatusComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var command = ((RepairOrdersViewModel)DataContext).SelectedStatusValueChangedCommand;
            if (command.CanExecute(null))
                command.Execute(null);
        }
    }
}
