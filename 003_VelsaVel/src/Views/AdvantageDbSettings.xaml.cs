namespace VelsaVel.Views
{
	using System.CodeDom.Compiler;
	using System.Windows;
	using System.Windows.Controls;

	/// <summary>
	/// Interaction logic for AdvantageDbSettings.xaml.
	/// </summary>
	public partial class AdvantageDbSettings : UserControl
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="AdvantageDbSettings"/> class.
		/// </summary>
		public AdvantageDbSettings() => this.InitializeComponent();
	}
}
